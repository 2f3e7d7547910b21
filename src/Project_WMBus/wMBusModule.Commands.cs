/*
 * Builds command frames for a WMBUS module and writes them to serialport. Each Cmd_ method puts
 * the command code in data[0] and its parameters after it. It then hands data to GetHeader (start
 * byte SFD, a 16-bit length of data, the command byte), to GetFooter (a Crc16DNP checksum over
 * data) and to GetFrame, which joins the three so that data[0] sits on the header's command byte.
 * SendBytes writes the result. Methods that require a meter id or address of fixed length return
 * false without writing when it is null or the wrong size. The static GetVersion helpers decode a
 * two-byte version, and the enums name the codes these commands carry.
 */
using System;
using System.Reflection;
using System.IO.Ports;
using System.ComponentModel;

namespace Project_WMBus
{
	/// <summary>
	/// Class that represents WMBUS modul
	/// </summary>
	public partial class wMBusModule
	{
		//Private methods
		#region Private methods
		/// <summary>
		/// Method for getting command header
		/// </summary>
		/// <param name="cmd">Command</param>
		/// <param name="data">Data</param>
		/// <returns>Returns array of bytes that represents command header</returns>
		private static byte[] GetHeader(Command cmd, Array data)
		{
			// The header is always four bytes: start byte, length high, length low, command.
			// Example for Cmd_Ping, whose data is the single byte 0x0A: the header is SFD, 0x00,
			// 0x01, 0x0A.
			byte[] header = new byte[4];

			header[0] = SFD;

			// The length counts every byte of data, including the command byte at data[0], but not
			// the header or footer. The ushort cast keeps only the low 16 bits of the length.
			byte[] l = BitConverter.GetBytes((ushort)(data.Length));
			// BitConverter returns bytes in host order, so on a little-endian host l[1] is the
			// high byte. Writing l[1] and then l[0] puts the length on the wire high byte first.
			// Example: a length of 300 (0x012C) gives header[1] = 0x01 and header[2] = 0x2C.
			header[1] = l[1];
			header[2] = l[0];

			// GetFrame overwrites this byte with data[0] whenever data holds more than one byte.
			// It reaches the wire exactly as written here only for single-byte commands.
			header[3] = (byte)cmd;

			return header;
		}

		/// <summary>
		/// Method for getting byte array footer
		/// </summary>
		/// <param name="data">Data</param>
		/// <returns>Gets byte array footer</returns>
		private static byte[] GetFooter(byte[] data)
		{
			// The checksum covers only data, that is the command byte plus parameters. The start
			// byte and the two length bytes are not part of it. A new Crc16DNP instance is made
			// for each frame.
			Crc16DNP crc16 = new Crc16DNP();

			return crc16.Calculate_CRC16(data);
		}

		/// <summary>
		/// Method for getting byte array frame
		/// </summary>
		/// <param name="header">Msg header</param>
		/// <param name="data">Msg data</param>
		/// <param name="footer">Msg footer</param>
		/// <returns>Frame</returns>
		private static byte[] GetFrame(Array header, Array data, Array footer)
		{
			// The size is header plus data minus one plus footer, because data[0] repeats the
			// command byte already at header[3]. Example for Cmd_GetConfiguration, with data
			// {0x06, cc} and a footer of n bytes: 4 + 1 + n bytes.
			byte[] frame = new byte[header.Length + (data.Length > 1 ? data.Length - 1 : 0) + footer.Length];

			header.CopyTo(frame, 0);
			// Copying at header.Length - 1 lays data[0] over header[3], so the command byte
			// appears once and the parameters follow from index 4. When data holds only its
			// command byte, nothing is copied and header[3] keeps the value GetHeader wrote.
			if (data.Length > 1) data.CopyTo(frame, header.Length - 1);
			// The footer starts right after the last data byte. This offset repeats the size
			// arithmetic used for the allocation, so the two expressions must change together.
			footer.CopyTo(frame, header.Length + (data.Length > 1 ? data.Length - 1 : 0));

			return frame;
		}

		/// <summary>
		/// Sets data on serial port
		/// </summary>
		/// <param name="Bytes">Bytes for sending</param>
		/// <returns>True if succesful</returns>
		private bool SendBytes(byte[] Bytes)
		{
			// When the port is not open, nothing is written and false comes back. A caller gets
			// the same result for a closed port as for a failed write.
			if (serialport.IsOpen == true)
			{
				// Any exception from Write is caught and turned into false, so the caller gets no
				// detail on why the write failed.
				try
				{
					serialport.Write(Bytes, 0, Bytes.Length);

					// true only means that Write returned without throwing. It does not show
					// whether the module received or answered the frame.
					return true;
				}
				catch
				{
					return false;
				}
			}
			else
			{
				return false;
			}
		}
		#endregion
		//Command methods
		#region Command methods

		/// <summary>
		/// Sends confirmation command
		/// </summary>
		/// <param name="ccode">Confirmation code</param>
		/// <param name="reqcmd">Request command</param>
		/// <param name="reqdata">Request data</param>
		/// <returns>True succesful</returns>
		public bool Cmd_Confirmation(ConfirmationCode ccode, Command reqcmd, byte[] reqdata = null)
		{
			// Payload layout: command byte, confirmation code, the command being confirmed, then
			// any reqdata bytes.
			byte[] data = {
                              (byte)Command.Confirmation,
							  (byte)ccode,    
							  (byte)reqcmd  
                          };

			// A null or empty reqdata leaves data at three bytes. Otherwise the array grows and
			// reqdata is appended from index 3. Example: two reqdata bytes give a five-byte data
			// array and a length field of 0x00 0x05.
			if (reqdata != null && reqdata.Length > 0)
			{
				var i = data.Length;
				Array.Resize(ref data, data.Length + reqdata.Length);
				reqdata.CopyTo(data, i);
			}


			// Header, footer and frame are all built from this one data array, so the length field
			// and checksum match the bytes actually written.
			return SendBytes(GetFrame(GetHeader(Command.Confirmation, data), data, GetFooter(data)));
		}


        /// <summary>
        /// Sends RF_data command
        /// </summary>
        /// <param name="rssi">RSSI</param>
        /// <param name="ttimode">TTI Mode</param>
        /// <param name="ttiframetype">TTI NLS frame type</param>
        /// <param name="rawdata">Data for sending</param>
        public bool Cmd_RF_DATA(byte rssi, TTI_Mode ttimode, TTI_FrameType ttiframetype, byte[] rawdata = null)
        {
            byte tti_a;

            // The third byte packs the mode into bit 3 and up and the frame type into the low
            // bits. Example: a mode value of 1 and a frame type value of 2 give (1 << 3) ^ 2 =
            // 0x08 ^ 0x02 = 0x0A. The XOR equals an OR only while the frame type value stays below
            // 8, and the byte cast drops any mode bits shifted past bit 7.
            tti_a = (byte)((byte)((byte)ttimode << 3 ) ^ (byte)ttiframetype);


            // Payload layout: command byte, rssi, the packed mode and frame-type byte, then any
            // rawdata.
            byte[] data = { (byte)Command.RF_DATA, rssi, tti_a };

            // rawdata is optional; when it is null or empty the payload is only these three bytes.
            if (rawdata != null && rawdata.Length > 0)
            {
                var i = data.Length;
                Array.Resize(ref data, data.Length + rawdata.Length);
                rawdata.CopyTo(data, i);
            }

            return SendBytes(GetFrame(GetHeader(Command.RF_DATA, data), data, GetFooter(data)));
        }


        /// <summary>
        /// Sends LOCAL_DATA command
        /// </summary>
        public bool Cmd_LOCAL_DATA(Command reqcmd, byte[] reqdata = null)
        {
            // Payload layout: command byte, the command being carried, then any reqdata.
            byte[] data = {                             
                              (byte)Command.LOCAL_DATA,
                              (byte)reqcmd
                          };

            if (reqdata != null && reqdata.Length > 0)
            {
                var i = data.Length;
                Array.Resize(ref data, data.Length + reqdata.Length);
                reqdata.CopyTo(data, i);
            }

            return SendBytes(GetFrame(GetHeader(Command.LOCAL_DATA, data), data, GetFooter(data)));
        }

        /// <summary>
        /// Sends Set Configuratino command
        /// </summary>
        public bool Cmd_SetConfiguration(ConfigurationCode cc, byte[] param = null)
        {
            // Payload layout: command byte, configuration code, then the optional parameter bytes
            // for that code.
            byte[] data = {                             
                              (byte)Command.SetConfiguration,
							  (byte)cc
                          };

			// With no param the frame carries just the command and code bytes, the same shape as
			// Cmd_GetConfiguration but with a different command byte.
			if (param != null && param.Length > 0)
			{
				var i = data.Length;
				Array.Resize(ref data, data.Length + param.Length);
				param.CopyTo(data, i);
			}


			return SendBytes(GetFrame(GetHeader(Command.SetConfiguration, data), data, GetFooter(data)));
        }

        /// <summary>
        /// Sends Get Configuration command
        /// </summary>
        public bool Cmd_GetConfiguration(ConfigurationCode cc)
		{
            // Two-byte payload: command byte and the configuration code to read.
            byte[] data = { 
                              (byte)Command.GetConfiguration,
                              (byte)cc
                          };

			return SendBytes(GetFrame(GetHeader(Command.GetConfiguration, data), data, GetFooter(data)));
        }

		/// <summary>
		/// Gets module version
		/// </summary>
		/// <param name="data">Data</param>
		/// <returns>Version</returns>
		public static Version GetVersion(byte[] data)
		{
			// data[0] is the lowest part, and data[1] packs the middle part in its low nibble and
			// the main part in its high nibble. Example: data {0x05, 0x21} gives main 2, sub 1,
			// subsub 5. A null array or one shorter than two bytes makes the indexing throw.
			Version v = new Version();

			v.SubSubVersion = data[0];

			v.SubVersion = (byte)(data[1] & 0x0F);
			// Shifting the byte right by four leaves only its high nibble, so MainVersion is
			// between 0 and 15.
			v.MainVersion = (byte)(data[1] >> 4);

			return v;
		}

		/// <summary>
		/// Gets module version in string
		/// </summary>
		/// <param name="data">Data</param>
		/// <returns>Version in string</returns>
		public static string GetVersionStr(byte[] data)
		{
			Version v = wMBusModule.GetVersion(data);

			// Each part is printed in decimal as main.sub.subsub, so the bytes {0x05, 0x21} become
			// "2.1.5".
			return String.Format("{0}.{1}.{2}", v.MainVersion, v.SubVersion, v.SubSubVersion);
		}

		/// <summary>
		///Sends ping command
		/// </summary>
		/// <returns>Ret true if data was succesful written</returns>
		public bool Cmd_Ping()
		{
            // Ping has no parameters, so data is only the command byte and GetFrame copies nothing
            // from it. The frame is the four-byte header followed by the checksum.
            byte[] data = { 
                              (byte)Command.Ping
                          };

			return SendBytes(GetFrame(GetHeader(Command.Ping, data), data, GetFooter(data)));
		}

		/// <summary>
		///Sends Power down on idle command
		/// </summary>
		/// <param name="mode">Mode</param>
		/// <returns>Ret true if data was succesful written</returns>
		public bool Cmd_PowerDownOnIdle(PowerDownOnIdleCode mode)
		{
            // Two-byte payload: command byte and the power-down mode cast to a byte.
            byte[] data = { 
                              (byte)Command.PowerDownOnIdle,
                              (byte)mode
                          };

			return SendBytes(GetFrame(GetHeader(Command.PowerDownOnIdle, data), data, GetFooter(data)));
		}

        /// <summary>
        /// Command get status
        /// </summary>
        public bool Cmd_GetStatus()
        {
            // Single-byte payload, framed like Cmd_Ping: header plus checksum only.
            byte[] data = { (byte)Command.GetStatus };

            return SendBytes(GetFrame(GetHeader(Command.GetStatus, data), data, GetFooter(data)));
        }

        /// <summary>
        /// Request for memory synchronization
        /// </summary>
        public bool Cmd_MemorySynchronization()
        {
            // Single-byte payload with no parameters.
            byte[] data = { 
                              (byte)Command.MemorySynchronization
                          };

            return SendBytes(GetFrame(GetHeader(Command.MemorySynchronization, data), data, GetFooter(data)));
        }


		/// <summary>
		/// Clean up lost telegrams command
		/// </summary>
		public bool Cmd_CleanUpLostTelegrams()
        {
            // Single-byte payload with no parameters; the command byte 0xFA is the only data.
            byte[] data = {
                              (byte)Command.CleanUpLostTelegrams
                          };

			return SendBytes(GetFrame(GetHeader(Command.CleanUpLostTelegrams, data), data, GetFooter(data)));
        }


        /// <summary>
        /// Manufacturer specific protocol
        /// </summary>
        public bool Cmd_ManufacturerSpecificProtocol(byte[] reqdata)
        {
            // Payload: the command byte followed by reqdata unchanged. A null or empty reqdata
            // still sends a frame holding just the command byte.
            byte[] data = {
                              (byte)Command.ManufacturerSpecificProtocol
                          };

            if (reqdata != null && reqdata.Length > 0)
            {
                var i = data.Length;
                Array.Resize(ref data, data.Length + reqdata.Length);
                reqdata.CopyTo(data, i);
            }

            return SendBytes(GetFrame(GetHeader(Command.ManufacturerSpecificProtocol, data), data, GetFooter(data)));
        }

		/// <summary>
		/// Command internal events
		/// </summary>
		public bool Cmd_Internal_Events(InternalEventsCode ev)
		{
            // Two-byte payload: the InternalModuleEvent command byte and the event code. Header
            // and data both use InternalModuleEvent, so the command byte stays consistent.
            byte[] data = { 
                              (byte)Command.InternalModuleEvent,
                              (byte)ev
                          };

			return SendBytes(GetFrame(GetHeader(Command.InternalModuleEvent, data), data, GetFooter(data)));
		}

		/// <summary>
		/// Reset command
		/// </summary>
		public bool Cmd_Reset()
		{
            // Single-byte payload. The return value only reports that the frame was written, not
            // that the module acted on it.
            byte[] data = { 
                              (byte)Command.Reset
                          };

             return SendBytes(GetFrame(GetHeader(Command.Reset, data), data, GetFooter(data)));
		}

        /// <summary>
        /// Set error flags
        /// </summary>
        public bool Cmd_SetError(ErrorCode ercode)
        {
            // Two-byte payload: command byte and the error code cast to a byte.
            byte[] data = { 
                              (byte)Command.SetError,
                              (byte)ercode
                          };

            return SendBytes(GetFrame(GetHeader(Command.SetError, data), data, GetFooter(data)));
        }


		/// <summary>
		/// Set alarm flags
		/// </summary>
		public bool Cmd_SetAlarm(AlarmCode alcodes)
		{
            // AlarmCode is a flags enum, so several alarms can be OR-ed into the one byte.
            // Example: LowBattery | TemperatureTooHigh is sent as 0x02 | 0x40 = 0x42.
            byte[] data = { 
                              (byte)Command.SetAlarm, 
                              (byte)alcodes
                          };

			return SendBytes(GetFrame(GetHeader(Command.SetAlarm, data), data, GetFooter(data)));
		}


        /// <summary>
        /// Event that telegram was available
        /// </summary>
        /// <param name="TlgStruct">Telegram</param>
        public bool Cmd_Event_TelegramAvailable(TelegramStruct TlgStruct)
        {
                // The base payload is three bytes: command byte, telegram status cast to a byte,
                // and the requested-telegram byte.
                byte[] data = { 
                              (byte)Command.Event_TelegramAvailable,
                              (byte)TlgStruct._StatusTelegram,
                              TlgStruct._Req_Tlg };

				// Only when _ExistMoreInfo is set does the payload grow by ten bytes, to thirteen.
				// Otherwise the three-byte form is sent.
				if (TlgStruct._ExistMoreInfo) 
				{
					#region Array Up
					// The resize keeps the first three bytes and zero-fills indices 3 to 12, all
					// of which are then set below.
					Array.Resize(ref data, data.Length + 10);
					#endregion

					#region Copy
					data[3] = TlgStruct._TlgID;
					// The meter id and the flags go out as byte 1 and then byte 0 of
					// BitConverter.GetBytes. On a little-endian host a 16-bit value is therefore
					// sent high byte first, the same order GetHeader uses for the length.
					data[4] = BitConverter.GetBytes(TlgStruct._Meter_ID)[1];
					data[5] = BitConverter.GetBytes(TlgStruct._Meter_ID)[0];
					data[6] = TlgStruct._ControlInfo;
					// From index 6 the fields are single bytes copied as they are: control info,
					// length and access number.
					data[7] = TlgStruct._Length;
					data[8] = TlgStruct._AccessNumber;
					data[9] = BitConverter.GetBytes(TlgStruct._Flags._FlagsRAW)[1];
					data[10] = BitConverter.GetBytes(TlgStruct._Flags._FlagsRAW)[0];
					// The raw status byte and the quality byte close the payload at indices 11 and
					// 12.
					data[11] = TlgStruct._StatusMeter._StatusRAW;
					data[12] = TlgStruct._Quality;
					#endregion
                }
            return SendBytes(GetFrame(GetHeader(Command.Event_TelegramAvailable, data), data, GetFooter(data)));
        }

		/// <summary>
		/// Event that new meter is detected
		/// </summary>
		/// <param name="address">Meter address</param>
		public bool Cmd_Event_NewMeter(byte[] address, byte quality)
		{
            // A valid payload is ten bytes: command byte, the 8-byte address, then the quality
            // byte.
            byte[] data = {                             
                              (byte)Command.Event_NewMeter 
                          };

			// A null address, or one that is not exactly 8 bytes, makes the method return false
			// before anything is written.
			if (address != null)
			{
                if (address.Length == 8)
                {
                    var i = data.Length;
                    // The extra + 1 reserves the last slot for quality, so the address lands at
                    // indices 1 to 8 and quality at index 9.
                    Array.Resize(ref data, data.Length + address.Length + 1);
                    address.CopyTo(data, i);
                }
                else
                    return false;
			}
            else
                return false;

            data[data.Length - 1] = quality;

            return SendBytes(GetFrame(GetHeader(Command.Event_NewMeter, data), data, GetFooter(data)));
		}

        /// <summary>
        /// Event for accessibility of meter device (ACC_DMD)
        /// </summary>
        /// <param name="meter_id">Meter id</param>
        public bool Cmd_Event_ACC_DMD_received(byte[] meter_id)
        {
            // Payload: command byte plus a 2-byte meter id, three bytes in all.
            byte[] data = { 
                              (byte)Command.Event_ACC_DMD_received
                          };

            // A null meter_id or one of any length other than 2 returns false, and no frame is
            // written.
            if (meter_id != null)
            {
                if (meter_id.Length == 2)
                {
                    var i = data.Length;
                    Array.Resize(ref data, data.Length + meter_id.Length);
                    meter_id.CopyTo(data, i);
                }
                else
                    return false;
            }
            else
                return false;

            return SendBytes(GetFrame(GetHeader(Command.Event_ACC_DMD_received, data), data, GetFooter(data)));
        }

        /// <summary>
        /// Event or user data requested
        /// </summary>
        public bool Cmd_Event_UserDataRequested()
        {

            // Single-byte payload with no parameters.
            byte[] data = { 
                              (byte)Command.Event_UserDataRequested
                          };

            return SendBytes(GetFrame(GetHeader(Command.Event_UserDataRequested, data), data, GetFooter(data)));
        }

        /// <summary>
        /// Sets user data
        /// </summary>
        public bool Cmd_SetUserData(byte tlg_id, bool Overwrite, byte[] reqdata)
        {
            // Payload layout: command byte, telegram id, overwrite flag, then reqdata.
            // Convert.ToByte turns the flag into 1 for true and 0 for false.
            byte[] data = { 
                              (byte)Command.SetUserData,
                              tlg_id,
                              Convert.ToByte(Overwrite)
                          };

            // reqdata is optional here. With none, the payload is only the three leading bytes.
            if (reqdata != null && reqdata.Length > 0)
            {
                var i = data.Length;
                Array.Resize(ref data, data.Length + reqdata.Length);
                reqdata.CopyTo(data, i);
            }


            return SendBytes(GetFrame(GetHeader(Command.SetUserData, data), data, GetFooter(data)));
        }


        /// <summary>
        /// Event that packet is successfully sent
        /// </summary>
        /// <param name="tlg_id">Telegram ID</param>
        public bool Cmd_Event_PacketSent(byte tlg_id)
        {
            // Two-byte payload: command byte and telegram id.
            byte[] data = { 
                              (byte)Command.Event_PacketSent,
                              tlg_id
                          };

            return SendBytes(GetFrame(GetHeader(Command.Event_PacketSent, data), data, GetFooter(data)));
        }

        /// <summary>
        /// Event alarm telegram transmitted
        /// </summary>
        public bool Cmd_Event_AlarmTelegramTransmitted()
        {
            // Single-byte payload with no parameters.
            byte[] data = { 
                              (byte)Command.Event_AlarmTelegramTransmitted
                          };

            return SendBytes(GetFrame(GetHeader(Command.Event_AlarmTelegramTransmitted, data), data, GetFooter(data)));
        }

        /// <summary>
        /// Event accessibility of meter device telegram received
        /// </summary>
        /// <param name="meter_id">Mater id</param>
        public bool Cmd_Event_ACC_DMD_telegramReceived(byte[] meter_id)
        {

            // Same three-byte shape as Cmd_Event_ACC_DMD_received, with its own command byte. The
            // meter id must be exactly 2 bytes or false is returned.
            byte[] data = { 
                              (byte)Command.Event_ACC_DMD_telegramReceived
                          };

            if (meter_id != null)
            {
                if (meter_id.Length == 2)
                {
                    var i = data.Length;
                    Array.Resize(ref data, data.Length + meter_id.Length);
                    meter_id.CopyTo(data, i);
                }
                else
                    return false;
            }
            else
                return false;

            return SendBytes(GetFrame(GetHeader(Command.Event_ACC_DMD_telegramReceived, data), data, GetFooter(data)));
        }

        /// <summary>
        /// Destroy telegram 
        /// </summary>
        /// <param name="tlg_id">Telegram ID</param>
        public bool Cmd_DestroyTelegram(byte tlg_id)
        {
            // Two-byte payload: command byte and the id of the telegram.
            byte[] data = {                               
                              (byte)Command.DestroyTelegram,
                              tlg_id }; 

            return SendBytes(GetFrame(GetHeader(Command.DestroyTelegram, data), data, GetFooter(data)));
        }

        /// <summary>
        /// Send installation request command
        /// </summary>
        public bool Cmd_SendInstallationRequest()
        {

            // Single-byte payload with no parameters.
            byte[] data = { 
                              (byte)Command.SendInstallationRequest
                          };

            return SendBytes(GetFrame(GetHeader(Command.SendInstallationRequest, data), data, GetFooter(data)));
        }

        /// <summary>
        /// Set accessibility of meter device
        /// </summary>
        public bool Cmd_SetAccessibilityOfTheMeterDevice(AccessibilityCode Accessibility)
        {

            // Two-byte payload: command byte and the AccessibilityCode, which is 0 to 3 for the
            // named values.
            byte[] data = { 
                              (byte)Command.SetAccessibilityOfTheMeterDevice, 
                              (byte)Accessibility
                          };

            return SendBytes(GetFrame(GetHeader(Command.SetAccessibilityOfTheMeterDevice, data), data, GetFooter(data)));
        }

        /// <summary>
        /// Get accessibility of meter device
        /// </summary>
        public bool Cmd_GetAccessibilityOfTheMeterDevice()
        {

            // Single-byte payload; the request carries no meter id.
            byte[] data = { 
                              (byte)Command.GetAccessibilityOfTheMeterDevice
                          };

            return SendBytes(GetFrame(GetHeader(Command.GetAccessibilityOfTheMeterDevice, data), data, GetFooter(data)));
        }

        /// <summary>
        /// Send command clock synchronization
        /// </summary>
        /// <param name="meter_id">Meter id</param>
        public bool Cmd_SendCommandClockSynchronization(byte[] meter_id)
        {

            // Payload: command byte plus a required 2-byte meter id. A null or wrong-length
            // meter_id returns false without writing.
            byte[] data = { 
                              (byte)Command.SendCommandClockSynchronization
                          };

            if (meter_id != null)
            {
                if (meter_id.Length == 2)
                {
                    var i = data.Length;
                    Array.Resize(ref data, data.Length + meter_id.Length);
                    meter_id.CopyTo(data, i);
                }
                else
                    return false;
            }
            else
                return false;

            return SendBytes(GetFrame(GetHeader(Command.SendCommandClockSynchronization, data), data, GetFooter(data)));
        }

        /// <summary>
        /// Command send error request
        /// </summary>
        /// <param name="meter_id">Meter id</param>
        public bool Cmd_SendErrorRequest(byte[] meter_id)
        {

            // Payload: command byte plus a required 2-byte meter id, checked the same way as in
            // the other meter id commands.
            byte[] data = { 
                              (byte)Command.SendErrorRequest
                          };

            if (meter_id != null)
            {
                if (meter_id.Length == 2)
                {
                    var i = data.Length;
                    Array.Resize(ref data, data.Length + meter_id.Length);
                    meter_id.CopyTo(data, i);
                }
                else
                    return false;
            }
            else
                return false;

            return SendBytes(GetFrame(GetHeader(Command.SendErrorRequest, data), data, GetFooter(data)));
        }

        /// <summary>
        /// Command send user data request
        /// </summary>
        /// <param name="meter_id">Meter id</param>
        public bool Cmd_SendUserDataRequest(byte[] meter_id)
        {

            // Payload: command byte plus a required 2-byte meter id. Any other length returns
            // false before a frame is built.
            byte[] data = { 
                              (byte)Command.SendUserDataRequest
                          };

            if (meter_id != null)
            {
                if (meter_id.Length == 2)
                {
                    var i = data.Length;
                    Array.Resize(ref data, data.Length + meter_id.Length);
                    meter_id.CopyTo(data, i);
                }
                else
                    return false;
            }
            else
                return false;

            return SendBytes(GetFrame(GetHeader(Command.SendUserDataRequest, data), data, GetFooter(data)));
        }


        /// <summary>
        /// Command read application error
        /// </summary>
        public bool Cmd_ReadApplicationError(byte tlg_id)
        {
            // Two-byte payload: command byte and telegram id.
            byte[] data = {                               
                              (byte)Command.ReadApplicationError,
                              tlg_id }; 

            return SendBytes(GetFrame(GetHeader(Command.ReadApplicationError, data), data, GetFooter(data)));
        }


        /// <summary>
        /// Command set application error
        /// </summary>
        public bool Cmd_SetErrorFlags(ApplicationErrorCode errors)
        {
            // ApplicationErrorCode is a flags enum, so several error bits can go in one call.
            // Example: ApplicationBusy | PowerLow is sent as 0x01 | 0x04 = 0x05.
            byte[] data = { 
                              (byte)Command.SetErrorFlags,
                              (byte)errors
                          };

            return SendBytes(GetFrame(GetHeader(Command.SetErrorFlags, data), data, GetFooter(data)));
        }

        /// <summary>
        /// Command clear error flags
        /// </summary>
        public bool Cmd_ClearErrorFlags(ApplicationErrorCode errors)
        {
            // Same two-byte layout as Cmd_SetErrorFlags, but with the ClearErrorFlags command
            // byte.
            byte[] data = { 
                              (byte)Command.ClearErrorFlags,
                              (byte)errors 
                          };

            return SendBytes(GetFrame(GetHeader(Command.ClearErrorFlags, data), data, GetFooter(data)));
        }

        /// <summary>
        /// Command open bidirectional communication
        /// </summary>
        public bool Cmd_OpenBidirectionalCommunication(byte tlg_id)
        {
            // Two-byte payload: command byte and telegram id.
            byte[] data = {                               
                              (byte)Command.OpenBidirectionalCommunication,
                              tlg_id }; 

            return SendBytes(GetFrame(GetHeader(Command.OpenBidirectionalCommunication, data), data, GetFooter(data)));
        }

        /// <summary>
        /// Command close bidirectional communication
        /// </summary>
        public bool Cmd_CloseBidirectionalCommunication(byte[] meter_id)
        {

            // Payload: command byte plus a required 2-byte meter id. A null or wrong-length
            // meter_id returns false.
            byte[] data = { 
                              (byte)Command.CloseBidirectionalCommunication
                          };

            if (meter_id != null)
            {
                if (meter_id.Length == 2)
                {
                    var i = data.Length;
                    Array.Resize(ref data, data.Length + meter_id.Length);
                    meter_id.CopyTo(data, i);
                }
                else
                    return false;
            }
            else
                return false;

            return SendBytes(GetFrame(GetHeader(Command.CloseBidirectionalCommunication, data), data, GetFooter(data)));
        }

        /// <summary>
        /// Command set AddMeterDevice
        /// </summary>
        public bool Cmd_AddMeterDevice(byte[] address, byte[] key = null, byte[] rf_adapter = null)
        {

            // The payload grows in stages: the 8-byte address, then an optional 16-byte key, then
            // an optional 8-byte rf_adapter. That gives 9, 25 or 33 bytes of data.
            byte[] data = { 
                              (byte)Command.AddMeterDevice
                          };

            // address is required: null or any length other than 8 returns false without sending.
            if (address != null)
            {
                if (address.Length == 8)
                {
                    var i = data.Length;
                    Array.Resize(ref data, data.Length + address.Length);
                    address.CopyTo(data, i);

                    // A key that is null or not 16 bytes is left out without failing the call.
                    // rf_adapter is then ignored too, because it is checked only inside this
                    // branch.
                    if (key != null && key.Length == 16)
                    {
                        i = data.Length;
                        Array.Resize(ref data, data.Length + key.Length);
                        key.CopyTo(data, i);

                        // rf_adapter is appended only after a key, so it can never follow the
                        // address directly. A wrong length is skipped without returning false.
                        if (rf_adapter != null && rf_adapter.Length == 8)
                        {
                            i = data.Length;
                            Array.Resize(ref data, data.Length + rf_adapter.Length);
                            rf_adapter.CopyTo(data, i);

                        }
                    }
                }
                else
                    return false;
             }
            else
                return false;

            return SendBytes(GetFrame(GetHeader(Command.AddMeterDevice, data), data, GetFooter(data)));
        }

        /// <summary>
        /// Command remove meter device
        /// </summary>
        public bool Cmd_RemoveMeterDevice(byte[] meter_id)
        {

            // Payload: command byte plus a required 2-byte meter id. Anything else returns false
            // without writing.
            byte[] data = { 
                              (byte)Command.RemoveMeterDevice
                          };

            if (meter_id != null)
            {
                if (meter_id.Length == 2)
                {
                    var i = data.Length;
                    Array.Resize(ref data, data.Length + meter_id.Length);
                    meter_id.CopyTo(data, i);
                }
                else
                    return false;
             }
            else
                return false;

            return SendBytes(GetFrame(GetHeader(Command.RemoveMeterDevice, data), data, GetFooter(data)));
        }

        /// <summary>
        /// Command get number of connected meters
        /// </summary>
        public bool Cmd_GetNumberOfConnectedDevices()
        {
            // Single-byte payload with no parameters.
            byte[] data = { 
                              (byte)Command.GetNumberOfConnectedDevices
                          };

            return SendBytes(GetFrame(GetHeader(Command.GetNumberOfConnectedDevices, data), data, GetFooter(data)));
        }

        /// <summary>
        /// Command get address of meter device 
        /// </summary>
        public bool Cmd_GetAddressOfMeterDevice(byte[] meter_id)
        {

            // Payload: command byte plus a required 2-byte meter id, three bytes in all.
            byte[] data = { 
                              (byte)Command.GetAddressOfMeterDevice
                          };

            if (meter_id != null)
            {
                if (meter_id.Length == 2)
                {
                    var i = data.Length;
                    Array.Resize(ref data, data.Length + meter_id.Length);
                    meter_id.CopyTo(data, i);
                } else
                    return false;
             }
            else
                return false;

            return SendBytes(GetFrame(GetHeader(Command.GetAddressOfMeterDevice, data), data, GetFooter(data)));
        }


        /// <summary>
        /// Creates a spontaneous Telegram
        /// </summary>
        public bool Cmd_CreateASpontaneousTelegram(byte ControlInfo, byte[] meter_id = null, bool Encryption = false)
        {

            // Payload: command byte, control info, an optional 2-byte meter id, then the
            // encryption flag as 0 or 1. That gives 3 or 5 bytes.
            byte[] data = { 
                              (byte)Command.CreateASpontaneousTelegram,
                              ControlInfo
                          };

            // Unlike the other meter id commands, a null or wrong-length meter_id here is skipped
            // and the frame is still sent.
            if (meter_id != null)
            {
                if (meter_id.Length == 2)
                {
                    var i = data.Length;
                    Array.Resize(ref data, data.Length + meter_id.Length);
                    meter_id.CopyTo(data, i);
                }
             }

            // The encryption byte always comes last, so its index depends on whether the meter id
            // was added: 2 without it, 4 with it.
            Array.Resize(ref data, data.Length + 1);
            data[data.Length - 1] = Convert.ToByte(Encryption);


            return SendBytes(GetFrame(GetHeader(Command.CreateASpontaneousTelegram, data), data, GetFooter(data)));
        }

        /// <summary>
        /// Comannd send spontaneous Telegram
        /// </summary>
        public bool Cmd_SendASpontaneousTelegram(byte tlg_id)
        {
            // Two-byte payload: command byte and telegram id.
            byte[] data = {                               
                              (byte)Command.SendASpontaneousTelegram,
                              tlg_id }; 

            return SendBytes(GetFrame(GetHeader(Command.SendASpontaneousTelegram, data), data, GetFooter(data)));
        }


        /// <summary>
        /// Command read data
        /// </summary>
        public bool Cmd_ReadData(byte tlg_id, byte len, byte offset)
        {
            // Four-byte payload in this order: command byte, telegram id, len, then offset.
            byte[] data = {                               
                              (byte)Command.ReadData,
                              tlg_id,
                              len,
                              offset
                          };

            return SendBytes(GetFrame(GetHeader(Command.ReadData, data), data, GetFooter(data)));
        }


        /// <summary>
        /// Command get RF adapter
        /// </summary>
        public bool Cmd_GetRfAdapterAddressOfAMeter(byte[] meter_id)
        {

            // Payload: command byte plus a required 2-byte meter id. A null or wrong-length
            // meter_id returns false.
            byte[] data = { 
                              (byte)Command.GetRfAdapterAddressOfAMeter
                          };

            if (meter_id != null)
            {
                if (meter_id.Length == 2)
                {
                    var i = data.Length;
                    Array.Resize(ref data, data.Length + meter_id.Length);
                    meter_id.CopyTo(data, i);
                }
                else
                    return false;
            }
            else
                return false;

            return SendBytes(GetFrame(GetHeader(Command.GetRfAdapterAddressOfAMeter, data), data, GetFooter(data)));
        }

        /// <summary>
        /// Command set RF adapter
        /// </summary>
        public bool Cmd_SetRfAdapterAddressOfAMeter(byte[] meter_id, byte[] address = null)
        {

            // Payload: command byte, a required 2-byte meter id, then an optional 8-byte address,
            // giving 3 or 11 bytes.
            byte[] data = { 
                              (byte)Command.SetRfAdapterAddressOfAMeter
                          };

            if (meter_id != null)
            {
                if (meter_id.Length == 2)
                {
                    var i = data.Length;
                    Array.Resize(ref data, data.Length + meter_id.Length);
                    meter_id.CopyTo(data, i);
                }
                else
                    return false;

                // The address may be left out, but if it is given it must be exactly 8 bytes.
                // Otherwise false is returned before sending.
                if (address!=null) {
                    if (address.Length == 8) {
                        var i = data.Length;
                        Array.Resize(ref data, data.Length + address.Length);
                        address.CopyTo(data, i);
                    } else
                        return false;
                }
            }
            else
                return false;


            return SendBytes(GetFrame(GetHeader(Command.SetRfAdapterAddressOfAMeter, data), data, GetFooter(data)));
        }

        /// <summary>
        /// Command get meter specific encryption key
        /// </summary>
        public bool Cmd_GetMeterSpecificEncryptionKey(byte[] meter_id)
        {

            // Payload: command byte plus a required 2-byte meter id, three bytes in all.
            byte[] data = { 
                              (byte)Command.GetMeterSpecificEncryptionKey
                          };

            if (meter_id != null)
            {
                if (meter_id.Length == 2)
                {
                    var i = data.Length;
                    Array.Resize(ref data, data.Length + meter_id.Length);
                    meter_id.CopyTo(data, i);
                }
                else
                    return false;
             }
            else
                return false;

            return SendBytes(GetFrame(GetHeader(Command.GetMeterSpecificEncryptionKey, data), data, GetFooter(data)));
        }

        /// <summary>
        /// Command set meter specific encryption key
        /// </summary>
        public bool Cmd_SetMeterSpecificEncryptionKey(byte[] meter_id, byte[] Key)
        {

            // Payload: command byte, a 2-byte meter id and a 16-byte key, 19 bytes in all.
            byte[] data = { 
                              (byte)Command.SetMeterSpecificEncryptionKey
                          };

            if (meter_id != null)
            {
                if (meter_id.Length == 2)
                {
                    var i = data.Length;
                    Array.Resize(ref data, data.Length + meter_id.Length);
                    meter_id.CopyTo(data, i);
                }
                else
                    return false;

                // Here the key is required: null or any length other than 16 returns false. In
                // Cmd_AddMeterDevice a bad key is only left out.
                if (Key != null && Key.Length == 16)
                {
                    var i = data.Length;
                    Array.Resize(ref data, data.Length + Key.Length);
                    Key.CopyTo(data, i);
                }
                else
                    return false;
            }
            else
                return false;


            return SendBytes(GetFrame(GetHeader(Command.SetMeterSpecificEncryptionKey, data), data, GetFooter(data)));
        }


        /// <summary>
        /// Command get List index of meter device
        /// </summary>
        public bool Cmd_GetListIndexOfMeterDevice(byte[] address)
        {

            // Payload: command byte plus an 8-byte address. A null address or any other length
            // returns false.
            byte[] data = { 
                              (byte)Command.GetListIndexOfMeterDevice
                          };

            if (address != null)
            {
                if (address.Length == 8)
                {
                    var i = data.Length;
                    Array.Resize(ref data, data.Length + address.Length);
                    address.CopyTo(data, i);
                } else
                    return false;
             }
            else
                return false;
                
            return SendBytes(GetFrame(GetHeader(Command.GetListIndexOfMeterDevice, data), data, GetFooter(data)));
        }


        /// <summary>
        /// Command Set long header apl address
        /// </summary>
        public bool Cmd_SetLongHeaderAddress(byte telegram_id, byte[] meter_address)
        {

            // Payload: command byte, telegram id, then the 8-byte address, 10 bytes in all. A null
            // or wrong-length address returns false.
            byte[] data = { 
                              (byte)Command.SetLongHeaderAplAddress,
                              telegram_id
                          };

            if (meter_address != null)
            {
                if (meter_address.Length == 8)
                {
                    var i = data.Length;
                    Array.Resize(ref data, data.Length + meter_address.Length);
                    meter_address.CopyTo(data, i);
                }
                else
                    return false;
            }
            else
                return false;

            return SendBytes(GetFrame(GetHeader(Command.SetLongHeaderAplAddress, data), data, GetFooter(data)));
        }

        /// <summary>
        /// Command Get long header apl address
        /// </summary>
        public bool Cmd_GetLongHeaderAddress(byte telegram_id)
        {
            // Two-byte payload: command byte and telegram id.
            byte[] data = {                               
                              (byte)Command.GetLongHeaderAplAddress,
                              telegram_id
                          }; 


            return SendBytes(GetFrame(GetHeader(Command.GetLongHeaderAplAddress, data), data, GetFooter(data)));
        }


        /// <summary>
        /// Command read the whole telegram and destroy it afterwards
        /// </summary>
        public bool Cmd_ReadTheWholeTelegramAndDestroyItAfterwards(byte tlg_id)
        {
            // Both header and data use the ReceiveAWholeTelegram code. The payload is that byte
            // plus the telegram id.
            byte[] data = {                               
                              (byte)Command.ReceiveAWholeTelegram,
                              tlg_id }; 

            return SendBytes(GetFrame(GetHeader(Command.ReceiveAWholeTelegram, data), data, GetFooter(data)));
        }

		#endregion

		//Types
		#region Types

		/// <summary>
		/// Accessibility of the meter device
		/// </summary>
		public enum AccessibilityCode : byte
		{
			/// <summary>
			/// The values 0 to 3 fit the single byte that Cmd_SetAccessibilityOfTheMeterDevice
			/// sends. Each Description attribute holds readable text for its value.
			/// </summary>
			[Description("Telegram was send from an unidirectional device")]
			Unidirectional = 0x00,
			[Description("The meter supports bidirectional access in general, but there is no access window after this transmission")]
			BidirectionalNoAccess = 0x01,
			[Description("The meter provides a short access window only immediately after this transmission")]
			BidirectionalLimitedAccess = 0x02,
			[Description("The meter provides unlimited access at least until next transmission")]
			BidirectionalUnlimitedAccess = 0x03
		}

		/// <summary>
		/// Additional data types
		/// </summary>
		public enum AdditionalDataTypeCode : byte
		{
			/// <summary>
			/// The values run from 0 to 12 in sequence, and each Description attribute gives
			/// readable text for its type.
			/// </summary>
			[Description("No additional type")]
			NoAdditionalType = 0,
			[Description("Type A = Unsigned Integer BCD")]
			TypeA = 1,
			[Description("Type B = Binary Integer")]
			TypeB = 2,
			[Description("Type C = Unsigned Integer")]
			TypeC = 3,
			[Description("Type D = Boolean (1 bit binary information)")]
			TypeD = 4,
			[Description("Type E = Obsolete")]
			TypeE = 5,
			[Description("Type F = Compound CP32: Date and Time")]
			TypeF = 6,
			[Description("Type G = Compound CP16: Date")]
			TypeG = 7,
			[Description("Type H: Floating point according to IEEE-standard")]
			TypeH = 8,
			[Description("Type I: Year down to second")]
			TypeI = 9,
			[Description("Type J: Time of day")]
			TypeJ = 10,
			[Description("Type K: Day light saving")]
			TypeK = 11,
			[Description("Type L: Listening window management")]
			TypeL = 12
		}

		/// <summary>
		/// Alarm flags
		/// </summary>
		[Flags]
		public enum AlarmCode : byte
		{
			/// <summary>
			/// The [Flags] attribute and the byte base let combinations made with | fit the one
			/// byte Cmd_SetAlarm sends. UnspecifiedAlarm is 0, the same as no bits set, so
			/// HasFlag(UnspecifiedAlarm) is true for any value.
			/// </summary>
			[Description("Unspecified alarm")]
			UnspecifiedAlarm = 0x00,
			[Description("Low Battery")]
			LowBattery = 0x02,
			[Description("Device Malfunctioning")]
			DeviceMalfunctioning = 0x04,
			[Description("Transmission Power (RSSI) too high")]
			TransmissionPowerTooHight = 0x08,
			[Description("Transmission Power (RSSI) too low")]
			TransmissionPowerTooLow = 0x10,
			[Description("Meter configuration changed")]
			MeterConfigurationChanged = 0x20,
			[Description("Temperature too high")]
			TemperatureTooHigh = 0x40,
			[Description("Temperature too low")]
			TemperatureTooLow = 0x80
		}

		/// <summary>
		/// Application error flags
		/// </summary>
		[Flags]
		public enum ApplicationErrorCode : byte
		{
			/// <summary>
			/// NoError is 0, the value with no bits set. Each other member takes one bit from 0x01
			/// to 0x10, so combinations stay within a byte.
			/// </summary>
			[Description("No error")]
			NoError = 0x00,
			[Description("Application busy")]
			ApplicationBusy = 0x01,
			[Description("Unknown application error")]
			UnknownApplicationError = 0x02,
			[Description("Power low")]
			PowerLow = 0x04,
			[Description("Permanent error")]
			PermanentError = 0x08,
			[Description("Temporary error")]
			TemporaryError = 0x10
		}

		/// <summary>
		/// Channels
		/// </summary>
		[Flags]
		public enum ChannelCode : uint
		{
			/// <summary>
			/// One bit per channel from 0x001 to 0x200 on a uint base, so a combination can need
			/// more than one byte. Ignored is 0, the value with no bits set.
			/// </summary>
			Ignored = 0x000,
			S = 0x001,
			T = 0x002,
			C = 0x004,
			Na = 0x008,
			Nb = 0x010,
			Nc = 0x020,
			Nd = 0x040,
			Ne = 0x080,
			Nf = 0x100,
			Ng = 0x200
		}

		/// <summary>
		/// Module commands
		/// </summary>
		public enum Command : byte
		{
			/// <summary>
			/// Each Cmd_ method writes its value as data[0], and GetFrame sends data[0] as the
			/// command byte.
			/// </summary>
			Confirmation = 0x00,
			RF_DATA = 0x01,
			LOCAL_DATA = 0x02,
			SetConfiguration = 0x05,
			GetConfiguration = 0x06,
			Ping = 0x0A,
			PowerDownOnIdle = 0x0B,
			GetStatus = 0x20,
			MemorySynchronization = 0x21,
			SetError = 0x30,
			SetAlarm = 0x31,
			Event_TelegramAvailable = 0x33,
			Event_NewMeter = 0x34,
			Event_ACC_DMD_received = 0x35,
			Event_UserDataRequested = 0x36,
			SetUserData = 0x37,
			Event_PacketSent = 0x38,
			Event_AlarmTelegramTransmitted = 0x39,
			Event_ACC_DMD_telegramReceived = 0x3A,
			DestroyTelegram = 0x40,
			SendInstallationRequest = 0x41,
			ReservedForFutureUse_0 = 0x42,
			ReservedForFutureUse_1 = 0x43,
			SetAccessibilityOfTheMeterDevice = 0x44,
			GetAccessibilityOfTheMeterDevice = 0x45,
			SendCommandClockSynchronization = 0x46,
			SendErrorRequest = 0x47,
			SendUserDataRequest = 0x48,
			ReadApplicationError = 0x4A,
			SetErrorFlags = 0x4C,
			ClearErrorFlags = 0x4D,
			OpenBidirectionalCommunication = 0x4E,
			CloseBidirectionalCommunication = 0x4F,
			AddMeterDevice = 0x50,
			RemoveMeterDevice = 0x51,
			GetNumberOfConnectedDevices = 0x52,
			GetAddressOfMeterDevice = 0x53,
			CreateASpontaneousTelegram = 0x54,
			SendASpontaneousTelegram = 0x55,
			ReadData = 0x56,
			GetRfAdapterAddressOfAMeter = 0x57,
			SetRfAdapterAddressOfAMeter = 0x58,
			GetMeterSpecificEncryptionKey = 0x59,
			SetMeterSpecificEncryptionKey = 0x5A,
			GetListIndexOfMeterDevice = 0x5B,
			SetLongHeaderAplAddress = 0x5C,
			GetLongHeaderAplAddress = 0x5D,
			ReceiveAWholeTelegram = 0x5E,
			CleanUpLostTelegrams = 0xFA,
			ManufacturerSpecificProtocol = 0xFB,
			InternalModuleEvent = 0xFC,
			Reset = 0xFF
		}

		/// <summary>
		/// Configuration codes
		/// </summary>
		public enum ConfigurationCode : byte
		{
			/// <summary>
			/// Each code is the byte that follows the command byte in Cmd_SetConfiguration and
			/// Cmd_GetConfiguration. Its Description attribute is a readable label.
			/// </summary>
			[Description("M-Bus mode")]
			MBusMode = 0x01,
			[Description("M-Bus device")]
			MBusDevice = 0x02,
			[Description("RF Power (-130dBm 0x00 .. 125dBm 0xFE)")]
			RFPower = 0x03,
			[Description("Primary address")]
			PrimaryAddress = 0x15,
			[Description("Periodical interval (Meter only)")]
			PeriodicalInterval = 0x16,
			[Description("Encryption key (16 bytes AES128 encryption key)")]
			EncryptionKey = 0x17,
			[Description("System time")]
			SystemTime = 0x18,
			[Description("Sets the device to installation mode")]
			SetsTheDeviceToInstallationMode = 0x1A,
			[Description("Sets the flag that the meter is connected (used for manual installation)")]
			SetsTheFlagThatTheMeterIsConnected = 0x1B,
			[Description("Sets the address of the connected data collector (needed for OMS)")]
			SetsTheAddressOfTheConnectedData = 0x1C,
			[Description("Sets the channel (current only for Mode N)")]
			SetsTheChannel = 0x1D,
			[Description("Configure the transceiver carrier frequency offset")]
			ConfigureTheTransceiverCarrierFrequencyOffset = 0x1E,
			[Description("Enter the hardware test mode")]
			EnterTheHardwareTestMode = 0x30,
			[Description("Set/Get the current test mode")]
			SetGetTheCurrentTestMode = 0x31,
			[Description("Sets the timer counter register (2 bytes: value)")]
			SetsTheTimerCounterRegister = 0x32,
			[Description("Adds a positive or negative offset to the timer counter")]
			AddsOffsetToTheTimerCounter = 0x33,
			[Description("Protocol stack version")]
			ProtocolStackVersion = 0xFC,
			[Description("Flash erase")]
			FlashErase = 0xFD,
			[Description("Product version")]
			ProductVersion = 0xFE
		}

		/// <summary>
		/// Configuration item
		/// </summary>
		public struct ConfigurationStruct
		{
			/// <summary>
			/// Groups a configuration code with a text form and its parameter bytes. As a struct it
			/// is copied by value, but a copy's _ConfData still refers to the same array.
			/// </summary>
			public ConfigurationCode _ConfCode;
			public string _ConfCodeStr;
			public byte[] _ConfData;
		}

		#endregion
	}
}
