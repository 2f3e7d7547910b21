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
		}
		
		public struct VIFEStruct
		{
			public byte             _UnitAndMultiplier;
			public AdditionalDataTypeCode _AdditionalDataType;
			public Boolean          _Extension;
		}

	}
}
