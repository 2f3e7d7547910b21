/*
 * Provides a Windows Forms monitor for a wireless M-Bus module on a serial port. The user picks a
 * port, and create_wmbm builds a wMBusModule, subscribes the form's answer handlers to its events,
 * connects and pings it. Button handlers send commands through the shared wMBusMod field and log
 * only whether each command was sent. The module's replies arrive later through the subscribed
 * events and are appended to tb_answer. destroy_wmbm unsubscribes those handlers, disposes the
 * module and unlocks the port selection, and it runs on request, on a failed connect and when the
 * form closes.
 */
using System;
using System.Windows.Forms;
using Project_WMBus;
using System.IO.Ports;
using System.Threading;
using System.Drawing;

namespace Project_PELVOMEX_monitor {
	public partial class MainForm : System.Windows.Forms.Form {
		/// <summary>
		/// The single module instance shared by every handler. It is null until create_wmbm
		/// succeeds and again after destroy_wmbm, and each command button checks it for null before
		/// sending.
		/// </summary>
		private wMBusModule wMBusMod;

		private bool NeedAddMeter = false;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ComboBox cb_coms;
		private System.Windows.Forms.Label lb_coms;
		private System.Windows.Forms.Button bt_refresh_coms;
		private System.Windows.Forms.Button bt_create_wmb_obj;
		private System.Windows.Forms.TabControl tc_main;
		private System.Windows.Forms.TabPage tabPage1;
		private System.Windows.Forms.Button bt_destroy_wmb_obj;
		private System.Windows.Forms.TabPage tabPage2;
		private System.Windows.Forms.TabPage tabPage3;
		private System.Windows.Forms.GroupBox gb_identificator;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox tb_ad4;
		private System.Windows.Forms.TextBox tb_ad3;
		private System.Windows.Forms.TextBox tb_ad2;
		private System.Windows.Forms.TextBox tb_ad1;
		private System.Windows.Forms.TextBox tb_meteraddress;
		private System.Windows.Forms.GroupBox gb_encryptionkey;
		private System.Windows.Forms.TextBox tb_enc_key;
		private System.Windows.Forms.GroupBox gb_meterid;
		private System.Windows.Forms.TextBox tb_ID_meterdevice;
		private System.Windows.Forms.GroupBox gb_commands;
		private System.Windows.Forms.Button bt_ping;
		private System.Windows.Forms.Button bt_reset;
		private System.Windows.Forms.Button bt_clean_telegrams;
		private System.Windows.Forms.GroupBox gb_answer;
		public System.Windows.Forms.TextBox tb_answer;
		private System.Windows.Forms.Button bt_tb_log_clear;
		private System.Windows.Forms.Button bt_get_ek;
		private System.Windows.Forms.Button bt_set_ek;
		private System.Windows.Forms.Button bt_addmeterdevice;
		private System.Windows.Forms.Button bt_addmeterdevicewithkey;
		private System.Windows.Forms.Button bt_getaddressbyid;
		private System.Windows.Forms.Button bt_get_spec_key;
		private System.Windows.Forms.Button bt_removemeterdevice;
		private System.Windows.Forms.Button bt_set_spec_key;
		private System.Windows.Forms.Button bt_getcountdevices;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label lb_currtimevalue;
		private System.Windows.Forms.Label lb_currtime;
		private System.Windows.Forms.Label lb_archworktimevalue;
		private System.Windows.Forms.Label lb_archworktime;
		private System.Windows.Forms.Label lb_archontimevalue;
		private System.Windows.Forms.Label lb_archontime;
		private System.Windows.Forms.Label lb_archvolumeheatvalue;
		private System.Windows.Forms.Label lb_archvolumeheat;
		private System.Windows.Forms.Label lb_archtimevalue;
		private System.Windows.Forms.Label lb_archtime;
		private System.Windows.Forms.Label lb_currworktimevalue;
		private System.Windows.Forms.Label lb_currworktime;
		private System.Windows.Forms.Label lb_currontimevalue;
		private System.Windows.Forms.Label lb_currontime;
		private System.Windows.Forms.Label lb_currvolumeheatvalue;
		private System.Windows.Forms.Label lb_currvolumeheat;
		private System.Windows.Forms.GroupBox gb_archvalues;
		private System.Windows.Forms.GroupBox gb_currvalues;
		private System.Windows.Forms.GroupBox gb_curr_ns;
		private System.Windows.Forms.Panel pnl_c_12;
		private System.Windows.Forms.Panel pnl_c_11;
		private System.Windows.Forms.Panel pnl_c_10;
		private System.Windows.Forms.Panel pnl_c_9;
		private System.Windows.Forms.Panel pnl_c_8;
		private System.Windows.Forms.Panel pnl_c_5;
		private System.Windows.Forms.Panel pnl_c_4;
		private System.Windows.Forms.Panel pnl_c_3;
		private System.Windows.Forms.Panel pnl_c_2;
		private System.Windows.Forms.Panel pnl_c_1;
		private System.Windows.Forms.Panel pnl_c_0;
		private System.Windows.Forms.GroupBox gb_arch_ns;
		private System.Windows.Forms.GroupBox gb_arch_ns_add;
		private System.Windows.Forms.Label label19;
		private System.Windows.Forms.Label label20;
		private System.Windows.Forms.Label label21;
		private System.Windows.Forms.Label label22;
		private System.Windows.Forms.Label label23;
		private System.Windows.Forms.Panel pnl_a_12;
		private System.Windows.Forms.Panel pnl_a_11;
		private System.Windows.Forms.Panel pnl_a_10;
		private System.Windows.Forms.Panel pnl_a_9;
		private System.Windows.Forms.Panel pnl_a_8;
		private System.Windows.Forms.Label label24;
		private System.Windows.Forms.Label label25;
		private System.Windows.Forms.Label label26;
		private System.Windows.Forms.Label label27;
		private System.Windows.Forms.Label label28;
		private System.Windows.Forms.Label label29;
		private System.Windows.Forms.Panel pnl_a_5;
		private System.Windows.Forms.Panel pnl_a_4;
		private System.Windows.Forms.Panel pnl_a_3;
		private System.Windows.Forms.Panel pnl_a_2;
		private System.Windows.Forms.Panel pnl_a_1;
		private System.Windows.Forms.Panel pnl_a_0;
		private System.Windows.Forms.GroupBox gb_curr_ns_add;
		private System.Windows.Forms.Label label18;
		private System.Windows.Forms.Label label17;
		private System.Windows.Forms.Label label16;
		private System.Windows.Forms.Label label15;
		private System.Windows.Forms.Label label14;
		private System.Windows.Forms.Label label13;
		private System.Windows.Forms.Label label12;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.GroupBox gb_connectionstatus;
		private System.Windows.Forms.Label label30;
		private System.Windows.Forms.Panel pnl_connection;
		private System.Windows.Forms.Label lb_identificator_meter_value;
		private System.Windows.Forms.Label lb_identificator_meter;
		private System.Windows.Forms.Label lb_signal_q_value;
		private System.Windows.Forms.Label lb_signal_q;
		private System.Windows.Forms.GroupBox gb_available_meter;
		private System.Windows.Forms.ComboBox cb_available_meter;
		private System.Windows.Forms.Button bt_clear_available_meter;
		private System.Windows.Forms.Button bt_removeallmeterdevice;
		private System.Windows.Forms.Button bt_availablemeter_add;
		private System.Windows.Forms.PictureBox pb_logo;
		private System.Windows.Forms.TabPage tabPage4;
		private System.Windows.Forms.Label label31;
		private System.Windows.Forms.Panel pnl_connection_stick;
		private System.Windows.Forms.GroupBox gb_meter;
		private System.Windows.Forms.Button bt_meter_connect;
		private System.Windows.Forms.ComboBox cb_meter_type;
		private System.Windows.Forms.Label label33;
		private System.Windows.Forms.TextBox tb_meter_serial;
		private System.Windows.Forms.Label label32;
		private System.Windows.Forms.GroupBox gb_find_meter;
		private System.Windows.Forms.Button bt_find_meter_clear;
		private System.Windows.Forms.Button bt_find_meter_connect;
		private System.Windows.Forms.ListView lv_find_meter;
		private System.Windows.Forms.ColumnHeader ch_serialnumber;
		private System.Windows.Forms.ColumnHeader ch_type;
		private System.Windows.Forms.ColumnHeader ch_status;
		private System.Windows.Forms.Timer timerKillLostDevice;
		private System.Windows.Forms.ColumnHeader ch_lasttime;
		private System.Windows.Forms.Label lb_timeoutToKill;
		private System.Windows.Forms.NumericUpDown numericUpDownTimeoutToKill;
		private System.Windows.Forms.ToolTip toolTip1;
		private System.Windows.Forms.Button bt_viewreport;
		private System.Windows.Forms.Button bt_savereport;
		private System.Windows.Forms.TabControl tc_hide;
		private System.Windows.Forms.CheckBox cb_report;
		private System.Windows.Forms.GroupBox gb_currvalues_turntable;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Label label44;
		private System.Windows.Forms.Panel pnl_c_1_t;
		private System.Windows.Forms.Label lb_currworktimevalue_t;
		private System.Windows.Forms.Label label46;
		private System.Windows.Forms.Label lb_currontimevalue_t;
		private System.Windows.Forms.Label label48;
		private System.Windows.Forms.Label lb_currvolumevalue_t;
		private System.Windows.Forms.Label label50;

        /// <summary>
        /// Initial value, in the same units the timeout field uses, that the constructor copies
        /// into numericUpDownTimeoutToKill.
        /// </summary>
        private ushort TimeoutToKill = 60;

        /// <summary>
        /// Report state built with argument 1; nothing in this form reads or writes it.
        /// </summary>
        private ReceiveDataStruct CurrentReport = new ReceiveDataStruct(1);
		/// <summary>
		/// Builds the controls first, because every following step touches designer-created fields.
		/// It then fills the port list, moves a tab, starts the lost-device timer and shows the
		/// default timeout.
		/// </summary>
		public MainForm() {
			InitializeComponent();

			refresh_com_ports();
            // Setting Parent moves tabPage2 into tc_hide, removing it from whichever tab control
            // held it before.
            tabPage2.Parent = tc_hide;
            timerKillLostDevice.Enabled = true;  // включаем таймер
			// засовываем в поле таймаут
            numericUpDownTimeoutToKill.Value = TimeoutToKill;
		}

		void Bt_refresh_comsClick(object sender, EventArgs e) {
			// обработка команды кнопки "обновить порты".
			refresh_com_ports();
		}
		/// <summary>
		/// Rebuilds the port list from scratch, so ports that have disappeared since the last
		/// refresh drop out.
		/// </summary>
		private void refresh_com_ports() {
			// запрос наличия Com-портов
			cb_coms.Items.Clear();
			cb_coms.Items.AddRange(SerialPort.GetPortNames());
			// With no ports found the list stays empty and Text is not set here. With ports such
			// as COM3 and COM5 found, "COM3" is preselected.
			if (cb_coms.Items.Count > 0) {
				cb_coms.Text = (string)cb_coms.Items[0];
			}
		}

		void Bt_create_wmb_objClick(object sender, EventArgs e) {
			// обработка команды "Создать объект модуля".
			create_wmbm();
		}

		/// <summary>
		/// Does nothing if a module already exists, so repeated clicks cannot create a second
		/// instance on the same port.
		/// </summary>
		void create_wmbm() {
			// создаем объект модуля.
			if (wMBusMod == null) {
				try {
					// Locks port selection while a module exists. destroy_wmbm is the only place
					// that unlocks it, including after a failure below.
					bt_create_wmb_obj.Enabled = false;
					cb_coms.Enabled = false;
					bt_refresh_coms.Enabled = false;

					// Passes the selected port name as a one-element array. An empty or invalid
					// name surfaces as an exception caught below.
					wMBusMod = new wMBusModule(new string[] { cb_coms.Text });

					// Handlers are attached before Connect, so no answer raised right after
					// connecting is missed. destroy_wmbm detaches this same set, and the two lists
					// must be kept in step.
					wMBusMod.onCmd_Ping += PingAnswer;
					wMBusMod.onCmd_CleanUpLostTelegrams += CleanTelegramsAnswer;
					// для режима конфигурации
					wMBusMod.onCmd_GetConfig_EncryptionKey += GetEncryptionKeyAnswer;
					wMBusMod.onCmd_SetConfig_EncryptionKey += SetEncryptionKeyAnswer;
					wMBusMod.onCmd_AddMeterDevice += AddMeterDeviceWithKeyAnswer;
					wMBusMod.onCmd_GetAddressOfMeterDevice += GetAddressOfMeterDeviceAnswer;
					wMBusMod.onCmd_GetMeterSpecificEncryptionKey += GetMeterSpecificEncryptionKeyAnswer;
					wMBusMod.onCmd_SetMeterSpecificEncryptionKey += SetMeterSpecificEncryptionKeyAnswer;
					wMBusMod.onCmd_RemoveMeterDevice += RemoveMeterDeviceAnswer;
					wMBusMod.onCmd_GetNumberOfConnectedDevices += GetNumberOfConnectedDevicesAnswer;
					// для основного режима
					wMBusMod.onCmd_Event_TelegramAvailable += TelegramAvailableAnswer;
					wMBusMod.onCmd_ReceiveAWholeTelegram += ReceiveAWholeTelegramAnswer;
					wMBusMod.onCmd_Event_NewMeter += NewMeterAnswer;

					wMBusMod.onUnknownAnswer += OtherAnswer;
					// Any exception from here or from the constructor drops to the catch block.
					// That block shows the failure and tears down whatever was built.
					wMBusMod.Connect();

					// Green here only means Connect returned without error. pnl_connection_stick
					// turns green later, in PingAnswer, once the module actually answers.
					pnl_connection.BackColor = Color.Green;
					// Sends an initial ping whose result is not checked; the reply, if any, goes
					// through PingAnswer.
					wMBusMod.Cmd_Ping();
				} catch {
					// If the constructor itself threw, wMBusMod is still null, so destroy_wmbm
					// skips its teardown and leaves this red colour while re-enabling the port
					// controls.
					pnl_connection.BackColor = Color.Red;
					pnl_connection_stick.BackColor = Color.Gray;

					destroy_wmbm();
				}
			}
		}

		void Bt_destroy_wmb_objClick(object sender, EventArgs e) {
			// обработка команды "Удалить объект модуля".
			destroy_wmbm();
		}

		void MainFormFormClosed(object sender, FormClosedEventArgs e) {
			destroy_wmbm();
		}

		/// <summary>
		/// Safe to call when no module exists. Button, form-close and failed-create paths all call
		/// it, and each ends with the port controls unlocked.
		/// </summary>
		void destroy_wmbm() {
			if (wMBusMod != null) {
				try {
					// Handlers are detached before Dispose, so the disposed module no longer holds
					// references to this form's methods.
					wMBusMod.onCmd_Ping -= PingAnswer;
					wMBusMod.onCmd_CleanUpLostTelegrams -= CleanTelegramsAnswer;
					wMBusMod.onCmd_GetConfig_EncryptionKey -= GetEncryptionKeyAnswer;
					wMBusMod.onCmd_SetConfig_EncryptionKey -= SetEncryptionKeyAnswer;
					wMBusMod.onCmd_AddMeterDevice -= AddMeterDeviceWithKeyAnswer;
					wMBusMod.onCmd_GetAddressOfMeterDevice -= GetAddressOfMeterDeviceAnswer;
					wMBusMod.onCmd_GetMeterSpecificEncryptionKey -= GetMeterSpecificEncryptionKeyAnswer;
					wMBusMod.onCmd_SetMeterSpecificEncryptionKey -= SetMeterSpecificEncryptionKeyAnswer;
					wMBusMod.onCmd_RemoveMeterDevice -= RemoveMeterDeviceAnswer;
					wMBusMod.onCmd_GetNumberOfConnectedDevices -= GetNumberOfConnectedDevicesAnswer;

					wMBusMod.onCmd_Event_TelegramAvailable -= TelegramAvailableAnswer;
					wMBusMod.onCmd_ReceiveAWholeTelegram -= ReceiveAWholeTelegramAnswer;
					wMBusMod.onCmd_Event_NewMeter -= NewMeterAnswer;

					wMBusMod.onUnknownAnswer -= OtherAnswer;
					// Dispose runs inside the try. If it throws, the catch marks the connection
					// red and still drops the reference.
					wMBusMod.Dispose();

					// Clearing the field makes every command button report "no connection" and
					// lets create_wmbm build a new module.
					wMBusMod = null;

					pnl_connection.BackColor = Color.Gray;
					pnl_connection_stick.BackColor = Color.Gray;
				} catch {
					pnl_connection.BackColor = Color.Red;

					wMBusMod = null;
				}
			}

			// Outside the null check, so the controls are unlocked even when there was nothing to
			// destroy.
			bt_create_wmb_obj.Enabled = true;
			cb_coms.Enabled = true;
			bt_refresh_coms.Enabled = true;
		}

		/// <summary>
		/// Same pattern as every command button: log the intent, then append whether the send call
		/// returned true. The device's own reply comes separately through the matching answer
		/// event.
		/// </summary>
		void Bt_pingClick(object sender, EventArgs e) {
			// обработка команды кнопки "пинг".
			tb_answer.AppendText("Отправляем команду [Пинг]. ");
			if (wMBusMod != null) {
				// True only means the module accepted the command for sending; PingAnswer logs the
				// reply code.
				if (wMBusMod.Cmd_Ping()) {
					tb_answer.AppendText("Команда отправлена." + Environment.NewLine);
				} else {
					tb_answer.AppendText("Ошибка! Команда не отправлена!" + Environment.NewLine);
				}
			} else {
					tb_answer.AppendText("Ошибка! Нет подключения!" + Environment.NewLine);
			}
		}

		/// <summary>
		/// Module events may be raised off the UI thread. Invoke runs each control update on the
		/// thread that owns the control and blocks until it finishes.
		/// </summary>
		void PingAnswer(wMBusModule.Confirmation_LocalDataStruct ans) {
			// метод обрабатывает полученные события модуля "Ping" по запросу от контроллера
			// вывод в лог
			tb_answer.Invoke(new MethodInvoker(delegate {
			                                   	tb_answer.AppendText("Ответ на команду [Пинг]: [" + ans._ConfirmCodeStr + "]" + Environment.NewLine);
			                                   }));
			// A reply to a ping is treated as proof the module itself is responding, so the second
			// status panel turns green.
			pnl_connection_stick.Invoke(new MethodInvoker(delegate {
			                                              	pnl_connection_stick.BackColor = Color.Green;
			                                              }));
		}

		/// <summary>
		/// No reset-specific answer event is subscribed in create_wmbm, so this log shows only
		/// whether the command was sent.
		/// </summary>
		void Bt_resetClick(object sender, EventArgs e) {
			// обработка команды кнопки "перезагрузка".
			tb_answer.AppendText("Отправляем команду [Перезагрузка модуля]. ");
			if (wMBusMod != null) {
				if (wMBusMod.Cmd_Reset()) {
					tb_answer.AppendText("Команда отправлена." + Environment.NewLine);
				} else {
					tb_answer.AppendText("Ошибка! Команда не отправлена." + Environment.NewLine);
				}
			} else {
					tb_answer.AppendText("Ошибка! Нет подключения!" + Environment.NewLine);
			}
		}
		/// <summary>
		/// The module's confirmation of this command is logged by CleanTelegramsAnswer.
		/// </summary>
		void Bt_clean_telegramsClick(object sender, EventArgs e) {
			// обработка команды кнопки "очистить потерянные телеграммы".
			tb_answer.AppendText("Отправляем команду [Очистить потерянные телеграммы]. ");
			if (wMBusMod != null) {
				if (wMBusMod.Cmd_CleanUpLostTelegrams()) {
					tb_answer.AppendText("Команда отправлена." + Environment.NewLine);
				} else {
					tb_answer.AppendText("Ошибка! Команда не отправлена." + Environment.NewLine);
				}
			} else {
					tb_answer.AppendText("Ошибка! Нет подключения!" + Environment.NewLine);
			}
		}
		/// <summary>
		/// Logs only the confirmation code text the module supplies for the clean-up command.
		/// </summary>
		void CleanTelegramsAnswer(wMBusModule.Confirmation_LocalDataStruct Data) {
			// вывод в лог
			tb_answer.Invoke(new MethodInvoker(delegate {
			                                   	tb_answer.AppendText("Ответ на [Очистить потерянные телеграммы]: [" + Data._ConfirmCodeStr + "]" + Environment.NewLine);
			                                   }));
		}

		/// <summary>
		/// Rebuilds the full meter address by concatenating the four parts in order. For example,
		/// "12", "34", "56" and "78" give "12345678". That combined text is what the add-meter
		/// buttons convert and send.
		/// </summary>
		void Tb_ad1TextChanged(object sender, EventArgs e) {
			// обработка изменения адреса
			tb_meteraddress.Text = tb_ad1.Text + tb_ad2.Text + tb_ad3.Text + tb_ad4.Text;
		}



		void Bt_tb_log_clearClick(object sender, EventArgs e) {
			// обработка команды кнопки "очистить лог".
			tb_answer.Clear();
		}

		#region Config

		/// <summary>
		/// Only requests the key; the key bytes arrive later through GetEncryptionKeyAnswer.
		/// </summary>
		void Bt_get_ekClick(object sender, EventArgs e) {
			// обработка команды кнопки "Прочитать ключ шифрования модуля".
			tb_answer.AppendText("Отправляем команду [Прочитать ключ шифрования модуля]. ");
			if (wMBusMod != null) {
				if (wMBusMod.Cmd_GetConfiguration(wMBusModule.ConfigurationCode.EncryptionKey)) {
					tb_answer.AppendText("Команда отправлена." + Environment.NewLine);
				} else {
					tb_answer.AppendText("Ошибка! Команда не отправлена." + Environment.NewLine);
				}
			} else {
					tb_answer.AppendText("Ошибка! Нет подключения!" + Environment.NewLine);
			}
		}
		/// <summary>
		/// The same event carries either the confirmation (_AskType Confirmation) or the key data
		/// (LOCAL_DATA). Any other ask type is not logged.
		/// </summary>
		void GetEncryptionKeyAnswer(wMBusModule.Confirmation_LocalDataStruct Data, wMBusModule.ConfigurationStruct ConfigData) {
			if (Data._AskType == wMBusModule.Command.Confirmation) {
				tb_answer.Invoke(new MethodInvoker(delegate {
				                                   	tb_answer.AppendText("Ответ на [Прочитать ключ шифрования модуля]: [" + Data._ConfirmCodeStr + "]" + Environment.NewLine);
				                                   }));
			} else if (Data._AskType == wMBusModule.Command.LOCAL_DATA) {
				tb_answer.Invoke(new MethodInvoker(delegate {
				                                   	// BitConverter.ToString renders bytes as
				                                   	// hyphen-separated hex pairs, so bytes 0x0A, 0xFF
				                                   	// appear as "0A-FF".
				                                   	tb_answer.AppendText("Ответ на [Прочитать ключ шифрования модуля]: [" + BitConverter.ToString(ConfigData._ConfData) + "]" + Environment.NewLine);
				                                   }));
			}

		}

		/// <summary>
		/// The key text is logged exactly as typed, before it is converted to bytes for sending.
		/// </summary>
		void Bt_set_ekClick(object sender, EventArgs e) {
			// обработка команды кнопки "Записать ключ шифрования модуля".
			tb_answer.AppendText("Отправляем команду [Записать ключ шифрования модуля]: [" + tb_enc_key.Text + "]. ");
			if (wMBusMod != null) {
				// Sends the converted key bytes as the encryption-key configuration item. The
				// conversion happens only when a module exists, after the null check above.
				if (wMBusMod.Cmd_SetConfiguration(wMBusModule.ConfigurationCode.EncryptionKey, Utils.ConvertHexStringToByteArray(tb_enc_key.Text))) {
					tb_answer.AppendText("Команда отправлена." + Environment.NewLine);
				} else {
					tb_answer.AppendText("Ошибка! Команда не отправлена." + Environment.NewLine);
				}
			} else {
					tb_answer.AppendText("Ошибка! Нет подключения!" + Environment.NewLine);
			}

		}
		/// <summary>
		/// The module reports only a confirmation code for a key write, with no data to show.
		/// </summary>
		void SetEncryptionKeyAnswer(wMBusModule.Confirmation_LocalDataStruct Data) {
			// обработка события ответа
			tb_answer.Invoke(new MethodInvoker(delegate {
			                                   	tb_answer.AppendText("Ответ на [Записать ключ шифрования модуля]: [" +
			                                   	                     Data._ConfirmCodeStr +
			                                   	                     "]" + Environment.NewLine);
			                                   }));
		}


		/// <summary>
		/// Sends only the meter address. The key and the third argument are passed as null, which
		/// distinguishes this from the with-key button.
		/// </summary>
		void Bt_addmeterdeviceClick(object sender, EventArgs e) {
			// обработка команды кнопки "Добавить измеритель с идентификатором".
			tb_answer.AppendText("Отправляем команду [Добавить измеритель с идентификатором]: [" + tb_meteraddress.Text +
			                     "]. ");
			if (wMBusMod != null) {
				// tb_meteraddress holds the concatenation kept up to date by Tb_ad1TextChanged.
				if (wMBusMod.Cmd_AddMeterDevice(Utils.ConvertHexStringToByteArray(tb_meteraddress.Text), null, null)) {
					tb_answer.AppendText("Команда отправлена." + Environment.NewLine);
				} else {
					tb_answer.AppendText("Ошибка! Команда не отправлена." + Environment.NewLine);
				}
			} else {
					tb_answer.AppendText("Ошибка! Нет подключения!" + Environment.NewLine);
			}
		}

		/// <summary>
		/// Sends the same add-meter command with the key from tb_enc_key as the second argument.
		/// The third argument stays null.
		/// </summary>
		void Bt_addmeterdevicewithkeyClick(object sender, EventArgs e) {
			// обработка команды кнопки "Добавить измеритель с идентификатором и ключом шифрования".
			tb_answer.AppendText("Отправляем команду [Добавить измеритель с идентификатором и ключом шифрования]: [" + tb_meteraddress.Text + "] [" + tb_enc_key.Text + "]. ");
			if (wMBusMod != null) {
				if (wMBusMod.Cmd_AddMeterDevice(Utils.ConvertHexStringToByteArray(tb_meteraddress.Text), Utils.ConvertHexStringToByteArray(tb_enc_key.Text), null)) {
					tb_answer.AppendText("Команда отправлена." + Environment.NewLine);
				} else {
					tb_answer.AppendText("Ошибка! Команда не отправлена." + Environment.NewLine);
				}
			} else {
					tb_answer.AppendText("Ошибка! Нет подключения!" + Environment.NewLine);
			}
		}
		/// <summary>
		/// Both add-meter buttons share this handler because they send the same command. The log
		/// text therefore can't tell which button was used. As with the key read, _AskType
		/// Confirmation is a confirmation and LOCAL_DATA carries bytes.
		/// </summary>
		void AddMeterDeviceWithKeyAnswer(wMBusModule.Confirmation_LocalDataStruct Data) {
			// отображение ответа

			if (Data._AskType==wMBusModule.Command.Confirmation) {
				// вывод в лог
				tb_answer.Invoke(new MethodInvoker(delegate {
				                                   // A confirmation carries only the reply code text.
				                                   tb_answer.AppendText("Ответ на [Добавить измеритель с идентификатором (и ключом шифрования)]: [" + Data._ConfirmCodeStr + "]" + Environment.NewLine);
				}));
			}else if (Data._AskType==wMBusModule.Command.LOCAL_DATA){
				// вывод в лог
				tb_answer.Invoke(new MethodInvoker(delegate {
				                                   // Unlike the key-read handler, the payload here
				                                   // comes from Data._Data, formatted as
				                                   // hyphen-separated hex pairs.
				                                   tb_answer.AppendText("Ответ на [Добавить измеритель с идентификатором (и ключом шифрования)]: [" + BitConverter.ToString(Data._Data) + "]" + Environment.NewLine);
				}));
			}
			
		}

		/// <summary>
		/// The ID text is converted from hex to bytes before sending. The address reply is handled
		/// by GetAddressOfMeterDeviceAnswer.
		/// </summary>
		void Bt_getaddressbyidClick(object sender, EventArgs e) {
			// обработка команды кнопки "Прочитать идентификатор измерителя по ID".
			tb_answer.AppendText("Отправляем команду [Прочитать идентификатор измерителя по ID]: [" + tb_ID_meterdevice.Text +
			                     "]. ");
			if (wMBusMod != null) {
				// The returned bool reflects only whether the request was sent, not whether a
				// meter with that ID exists.
				if (wMBusMod.Cmd_GetAddressOfMeterDevice(Utils.ConvertHexStringToByteArray(tb_ID_meterdevice.Text))) {
					tb_answer.AppendText("Команда отправлена." + Environment.NewLine);
				} else {
					tb_answer.AppendText("Ошибка! Команда не отправлена." + Environment.NewLine);
				}
			} else {
					tb_answer.AppendText("Ошибка! Нет подключения!" + Environment.NewLine);
			}
		}


		#endregion

	}
}
