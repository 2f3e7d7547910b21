using System;

namespace Project_WMBus
{
	public partial class wMBusModule
	{
		/// <summary>
		/// Firmware version of the radio module, split into three byte-sized parts.
		/// </summary>
		public struct Version
		{
			public byte MainVersion;
			public byte SubVersion;
			public byte SubSubVersion;
		}
		
		/// <summary>
		/// One decoded data block: the DIF and optional DIFE chain, the VIF and optional VIFE
		/// chain, then the raw data bytes.
		/// </summary>
		public struct VDBStruct
		{
			public DIFStruct     _DIF;
			public DIFEStruct[]  _DIFEs;
			public VIFStruct     _VIF;
			public VIFEStruct[]  _VIFEs;
			public byte[]        _Data;
		}
		
		public struct VIFStruct
		{
			public PrimaryVIFCode       _UnitAndMultiplier;
			public AdditionalDataTypeCode         _AdditionalDataType;
			public Boolean                        _Extension;

			/// <summary>
			/// The 64-bit value of a data block scaled by the multiplier of the VIF (energy
			/// 10^(n-3) Wh, volume 10^(n-6) m3), followed by its unit.
			/// </summary>
			public string getValueAndMeasure(byte[] data)
			{
				byte code = (byte)_UnitAndMultiplier;
				decimal value = BitConverter.ToUInt64(data, 0);
				if (code <= 0x17 && (code & 0x08) == 0)
				{
					value *= (decimal)Math.Pow(10, (code & 0x07) - (code < 0x10 ? 3 : 6));
				}
				return value + " " + _UnitAndMultiplier.ToStringXMeasureTranslate();
			}
		}
		
		public struct VIFEStruct
		{
			public byte             _UnitAndMultiplier;
			public AdditionalDataTypeCode _AdditionalDataType;
			public Boolean          _Extension;
		}

	}
}
