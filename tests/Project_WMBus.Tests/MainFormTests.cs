/*
 * Drives the window by pressing its event handlers by name and reading its controls and log, while
 * StubModule answers on the other end of the serial link. Each test creates its own module and
 * form in using blocks, so both are torn down even when an assertion fails. The Collection
 * attribute keeps these tests from running in parallel with others in the pty collection. Module
 * answers arrive asynchronously and are awaited with WaitFor or WaitForLog, which return false on
 * timeout. The log is passed as the assertion message, so a failure shows what the form printed.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Xunit;

namespace Project_WMBus.Tests
{
    /// <summary>
    /// The window's jobs, driven as a user drives them, against the stand-in module over the pty.
    /// </summary>
    [Collection("pty")]
    public class MainFormTests
    {
        /// <summary>
        /// Identifiers are written in hex: 5B4C, then the eight serial digits, a version byte and a
        /// type byte. Water is serial 12345678 with version 0x24 and type 07. Turntable has the
        /// same type with version 0x26.
        /// </summary>
        private const string Water = "5B4C123456782407";
        private const string Heat = "5B4C876543212304";
        private const string Turntable = "5B4C000123452607";
        /// <summary>
        /// Both add commands, with and without a key, log this reply, so tests that add twice count
        /// it.
        /// </summary>
        private const string AddAnswer = "Ответ на [Добавить измеритель с идентификатором (и ключом шифрования)]: [Выполнено]";

        private static System.IO.Ports.SerialPort PortOf(wMBusModule module)
        {
            // Reads the private serialport field so a test can check that disconnecting closes the
            // port, which no control shows.
            return (System.IO.Ports.SerialPort)typeof(wMBusModule).GetField("serialport", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(module);
        }

        [Fact]
        public void StartsOnConnectionTabAndListsThePorts()
        {
            using (var stub = StubModule.Start(intervalSeconds: 60))
            using (var ui = new FormDriver())
            {
                Assert.Equal("Связь", ui.Get<TabControl>("tc_main").SelectedTab.Text);
                // Emptying the list first makes the assertion prove that the refresh button fills
                // it, not whatever the list held before.
                ui.Get<ComboBox>("cb_coms").Items.Clear();
                ui.Press("Bt_refresh_comsClick");
                Assert.Contains(stub.PortName, ui.Get<ComboBox>("cb_coms").Items.Cast<string>());
            }
        }

        [Fact]
        public void ConnectTurnsBothPanelsGreenAndDisconnectOrClosingReleasesTheModule()
        {
            using (var stub = StubModule.Start(intervalSeconds: 60))
            using (var ui = new FormDriver())
            {
                ui.Connect(stub);
                Assert.Equal(Color.Green, ui.Get<Panel>("pnl_connection").BackColor);
                Assert.False(ui.Get<ComboBox>("cb_coms").Enabled);
                // The module is kept before disconnecting, because the form's field becomes null
                // and the port could no longer be reached through it.
                wMBusModule module = ui.Get<wMBusModule>("wMBusMod");

                ui.Press("Bt_destroy_wmb_objClick");
                Assert.Null(ui.Get<wMBusModule>("wMBusMod"));
                Assert.Equal(Color.Gray, ui.Get<Panel>("pnl_connection").BackColor);
                Assert.Equal(Color.Gray, ui.Get<Panel>("pnl_connection_stick").BackColor);
                Assert.True(ui.Get<Button>("bt_create_wmb_obj").Enabled && ui.Get<ComboBox>("cb_coms").Enabled && ui.Get<Button>("bt_refresh_coms").Enabled);
                Assert.False(PortOf(module).IsOpen);

                ui.Connect(stub);
                // The field was null after disconnecting, so it is read again to get the module of
                // the new connection.
                module = ui.Get<wMBusModule>("wMBusMod");
                // Closing the window alone must release the port, without pressing disconnect.
                ui.Form.Close();
                Assert.False(PortOf(module).IsOpen);
            }
        }

        [Fact]
        public void PortThatCannotBeOpenedTurnsTheFirstPanelRed()
        {
            using (var ui = new FormDriver())
            {
                ComboBox coms = ui.Get<ComboBox>("cb_coms");
                // The test relies on no device being present at this path, so opening it fails.
                coms.Items.Add("/dev/ttyUSB9");
                coms.SelectedItem = "/dev/ttyUSB9";
                ui.Press("Bt_create_wmb_objClick");
                Assert.Equal(Color.Red, ui.Get<Panel>("pnl_connection").BackColor);
                Assert.Null(ui.Get<wMBusModule>("wMBusMod"));
                Assert.True(ui.Get<Button>("bt_create_wmb_obj").Enabled);
            }
        }

        [Fact]
        public void CommandsWithoutConnectionSayNoConnectionAndTheLogClears()
        {
            using (var ui = new FormDriver())
            {
                ui.Press("Bt_pingClick");
                Assert.Contains("Отправляем команду [Пинг]. Ошибка! Нет подключения!", ui.Log);
                ui.Press("Bt_tb_log_clearClick");
                Assert.Equal("", ui.Log);
            }
        }

        [Fact]
        public void SettingsTabTogglesOnLogoAndModuleCommandsAreAnswered()
        {
            using (var stub = StubModule.Start(intervalSeconds: 60))
            using (var ui = new FormDriver())
            {
                TabPage settings = ui.Get<TabPage>("tabPage2");
                // Double-clicking the logo moves the settings page between tc_main and tc_hide,
                // and Parent shows which one holds it.
                ui.Press("Pb_logoDoubleClick");
                Assert.Same(ui.Get<TabControl>("tc_main"), settings.Parent);
                ui.Press("Pb_logoDoubleClick");
                Assert.Same(ui.Get<TabControl>("tc_hide"), settings.Parent);

                ui.Connect(stub);
                ui.Press("Bt_pingClick");
                Assert.Contains("Отправляем команду [Пинг]. Команда отправлена.", ui.Log);
                // A count of 2 means one ping answer is expected in the log besides the one for
                // this press.
                Assert.True(ui.WaitFor(() => ui.Count("Ответ на команду [Пинг]: [Выполнено]") == 2), ui.Log);
                ui.Press("Bt_resetClick");
                Assert.Contains("Отправляем команду [Перезагрузка модуля]. Команда отправлена.", ui.Log);
                // The answer to the reset command is logged as a reply to an unrecognized command.
                Assert.True(ui.WaitForLog("Ответ на нераспознанную команду: [Выполнено]"), ui.Log);
                ui.Press("Bt_clean_telegramsClick");
                Assert.Contains("Отправляем команду [Очистить потерянные телеграммы]. Команда отправлена.", ui.Log);
                Assert.True(ui.WaitForLog("Ответ на [Очистить потерянные телеграммы]: [Выполнено]"), ui.Log);
            }
        }

        [Fact]
        public void ModuleKeyIsReadAndWritten()
        {
            using (var stub = StubModule.Start(intervalSeconds: 60))
            using (var ui = new FormDriver())
            {
                ui.Connect(stub);
                ui.Press("Bt_get_ekClick");
                // The module's key starts as all zeros and is logged as dash-separated hex bytes.
                Assert.True(ui.WaitForLog("Ответ на [Прочитать ключ шифрования модуля]: [00-00-00-00-00-00-00-00-00-00-00-00-00-00-00-00]"), ui.Log);
                ui.Get<TextBox>("tb_enc_key").Text = "00112233445566778899AABBCCDDEEFF";
                ui.Press("Bt_set_ekClick");
                Assert.True(ui.WaitForLog("Ответ на [Записать ключ шифрования модуля]: [Выполнено]"), ui.Log);
                ui.Press("Bt_get_ekClick");
                Assert.True(ui.WaitForLog("Ответ на [Прочитать ключ шифрования модуля]: [00-11-22-33-44-55-66-77-88-99-AA-BB-CC-DD-EE-FF]"), ui.Log);
            }
        }

        [Fact]
        public void MetersInTheModuleAreAddedReadAndRemoved()
        {
            using (var stub = StubModule.Start(intervalSeconds: 60))
            using (var ui = new FormDriver())
            {
                ui.Connect(stub);
                TextBox id = ui.Get<TextBox>("tb_ID_meterdevice");
                ui.Get<TextBox>("tb_ad2").Text = "12345678";
                // Typing the serial into tb_ad2 rebuilds the address field: 5B4C, the eight
                // digits, then 23 07.
                Assert.Equal("5B4C123456782307", ui.Get<TextBox>("tb_meteraddress").Text);
                ui.Press("Bt_addmeterdeviceClick");
                Assert.True(ui.WaitForLog(AddAnswer), ui.Log);
                ui.Get<TextBox>("tb_ad2").Text = "87654321";
                ui.Press("Bt_addmeterdevicewithkeyClick");
                Assert.True(ui.WaitFor(() => ui.Count(AddAnswer) == 2), ui.Log);
                ui.Press("Bt_getcountdevicesClick");
                Assert.True(ui.WaitForLog("Ответ на [Прочитать количество измерителей в памяти]: [02]"), ui.Log);

                // IDs count from 1, so 87654321, the second meter added, has the ID 00-02.
                id.Text = "00-02";
                ui.Press("Bt_getaddressbyidClick");
                Assert.True(ui.WaitForLog("Ответ на [Прочитать идентификатор измерителя по ID]: [5B-4C-87-65-43-21-23-07]"), ui.Log);
                ui.Press("Bt_get_spec_keyClick");
                // This key came with the add-with-key command; the test never typed it.
                Assert.True(ui.WaitForLog("Ответ на [Прочитать ключ шифрования измерителя по ID]: [00-11-22-33-44-55-66-77-88-99-AA-BB-CC-DD-EE-FF]"), ui.Log);
                ui.Get<TextBox>("tb_enc_key").Text = "FFEEDDCCBBAA99887766554433221100";
                ui.Press("Bt_set_spec_keyClick");
                Assert.True(ui.WaitForLog("Ответ на [Записать ключ шифрования измерителя по ID]: [Выполнено]"), ui.Log);
                ui.Press("Bt_get_spec_keyClick");
                Assert.True(ui.WaitForLog("Ответ на [Прочитать ключ шифрования измерителя по ID]: [FF-EE-DD-CC-BB-AA-99-88-77-66-55-44-33-22-11-00]"), ui.Log);

                ui.Press("Bt_removemeterdeviceClick");
                Assert.True(ui.WaitForLog("Ответ на [Удалить измеритель по ID]: [Выполнено]"), ui.Log);
                ui.Press("Bt_getaddressbyidClick");
                // The removed ID reads back as unknown.
                Assert.True(ui.WaitForLog("Ответ на [Прочитать идентификатор измерителя по ID]: [Неизвестный ID измерителя]"), ui.Log);
                ui.Press("Bt_removeallmeterdeviceClick");
                // Removing all is answered with the same remove-by-ID reply, so that reply
                // reaching a count of 2 marks it done. The meter count then reads 00.
                Assert.True(ui.WaitFor(() => ui.Count("Ответ на [Удалить измеритель по ID]: [Выполнено]") == 2), ui.Log);
                ui.Press("Bt_getcountdevicesClick");
                Assert.True(ui.WaitForLog("Ответ на [Прочитать количество измерителей в памяти]: [00]"), ui.Log);
            }
        }

        [Fact]
        public void HeardMeterIsListedAndAddedWithTheKey()
        {
            // A one-second interval makes the meters transmit often enough for the waits to
            // succeed.
            using (var stub = StubModule.Start(intervalSeconds: 1))
            using (var ui = new FormDriver())
            {
                ui.Connect(stub);
                ComboBox available = ui.Get<ComboBox>("cb_available_meter");
                // The identifier enters the available list only after the module reports a
                // transmission from that meter.
                Assert.True(ui.WaitFor(() => available.Items.Contains(Water)), ui.Log);
                Assert.Contains("Доступен новый измеритель c уровнем сигнала [-68 dBm]:", ui.Log);
                Assert.Contains(" Адрес: [5B-4C-12-34-56-78-24-07]", ui.Log);
                Assert.Contains(" Сериный номер: [12-34-56-78]", ui.Log);
                // The version byte 0x24 is logged in decimal.
                Assert.Contains(" Версия: [36]", ui.Log);
                Assert.Contains(" Тип: [Счетчик воды]", ui.Log);
                // Rows of lv_find_meter are keyed by identifier. The row text is the serial, and
                // the second column is the device name for this type and version.
                ListViewItem row = ui.Get<ListView>("lv_find_meter").Items[Water];
                Assert.Equal("12345678", row.Text);
                Assert.Equal("УРСВ-011", row.SubItems[1].Text);

                available.SelectedItem = Water;
                ui.Press("Bt_availablemeter_addClick");
                // Adding from the available list sends the add-with-key command with the key
                // 00112233445566778899AABBCCDDEEFF, which the test never typed.
                Assert.Contains("Отправляем команду [Добавить измеритель с идентификатором и ключом шифрования]: [" + Water + "] [00112233445566778899AABBCCDDEEFF]. Команда отправлена.", ui.Log);
                Assert.True(ui.WaitForLog(AddAnswer), ui.Log);
                // Once added, the meter leaves the available list.
                Assert.DoesNotContain(Water, available.Items.Cast<string>());

                // Meters still transmitting refill the list, so Clear is tested on a list that is
                // not empty.
                Assert.True(ui.WaitFor(() => available.Items.Count > 0), ui.Log);
                ui.Press("Bt_clear_available_meterClick");
                Assert.Empty(available.Items);
            }
        }

        [Fact]
        public void WaterMeterReadingsAreShownAndListed()
        {
            using (var stub = StubModule.Start(intervalSeconds: 1))
            using (var ui = new FormDriver())
            {
                ui.Connect(stub);
                ui.ShowReadings();
                ui.AddMeter(Water);
                // Readings appear only after the meter is added and transmits. The test waits for
                // the first labels and reads the others once those have changed.
                Assert.True(ui.WaitFor(() => ui.Get<Label>("lb_identificator_meter_value").Text == "12345678"), ui.Log);
                Assert.True(ui.WaitFor(() => ui.Get<Label>("lb_currvolumeheatvalue").Text == "123.456 м³"), ui.Log);
                Assert.Equal("15.06.2025 10:30:00", ui.Get<Label>("lb_currtimevalue").Text);
                // Time counters are shown as hours:minutes:seconds, with hours going past 24
                // instead of being split into days.
                Assert.Equal("2400:00:00", ui.Get<Label>("lb_currontimevalue").Text);
                Assert.Equal("2388:53:20", ui.Get<Label>("lb_currworktimevalue").Text);
                // Status panels turn red or green per flag, and this water reading turns the first
                // one red.
                Assert.Equal(Color.Red, ui.Get<Panel>("pnl_c_0").BackColor);
                Assert.Equal("01.06.2025 00:00:00", ui.Get<Label>("lb_archtimevalue").Text);
                Assert.Equal("120.000 м³", ui.Get<Label>("lb_archvolumeheatvalue").Text);
                Assert.Equal("Накопленный объем:", ui.Get<Label>("lb_currvolumeheat").Text);
                // For a water meter the extra status group stays hidden and the volume caption is
                // used instead of the heat caption.
                Assert.False(ui.Get<GroupBox>("gb_curr_ns_add").Visible);
                Assert.Equal("-68 dBm", ui.Get<Label>("lb_signal_q_value").Text);
                // Each reading adds a row marked подключен, so waiting for two such rows waits for
                // a second reading after the add.
                Assert.True(ui.WaitFor(() => ui.Get<ListView>("lv_find_meter").Items.Cast<ListViewItem>().Count(i => i.Name == Water && i.SubItems[2].Text == "подключен") >= 2), ui.Log);
            }
        }

        [Fact]
        public void HeatMeterShowsHeatAndItsFlagPanels()
        {
            using (var stub = StubModule.Start(intervalSeconds: 1))
            using (var ui = new FormDriver())
            {
                ui.Connect(stub);
                ui.ShowReadings();
                ui.AddMeter(Heat);
                // For a heat meter the caption switches to heat, and the value carries the Wh
                // unit.
                Assert.True(ui.WaitFor(() => ui.Get<Label>("lb_currvolumeheat").Text == "Накопленное тепло:"), ui.Log);
                Assert.True(ui.WaitFor(() => ui.Get<Label>("lb_currvolumeheatvalue").Text == "45678000 Вт·ч"), ui.Log);
                // The extra status group appears for heat. Its panels show a mix of set and clear
                // flags, checked one by one.
                Assert.True(ui.Get<GroupBox>("gb_curr_ns_add").Visible);
                Assert.Equal(Color.Green, ui.Get<Panel>("pnl_c_0").BackColor);
                Assert.Equal(Color.Red, ui.Get<Panel>("pnl_c_1").BackColor);
                Assert.Equal(Color.Green, ui.Get<Panel>("pnl_c_8").BackColor);
                Assert.Equal(Color.Green, ui.Get<Panel>("pnl_c_9").BackColor);
                Assert.Equal(Color.Red, ui.Get<Panel>("pnl_c_10").BackColor);
                Assert.Equal(Color.Green, ui.Get<Panel>("pnl_a_0").BackColor);
                Assert.Equal(Color.Red, ui.Get<Panel>("pnl_a_8").BackColor);
            }
        }

        [Fact]
        public void TurntableReadingsUseTheFourBlockLayout()
        {
            using (var stub = StubModule.Start(intervalSeconds: 1))
            using (var ui = new FormDriver())
            {
                ui.Connect(stub);
                ui.ShowReadings();
                ui.AddMeter(Turntable);
                // Type 07 with version 0x26 is read with the four-block layout, which fills the
                // labels ending in _t.
                Assert.True(ui.WaitFor(() => ui.Get<Label>("lb_currvolumevalue_t").Text == "5.432 м³"), ui.Log);
                GroupBox turntable = ui.Get<GroupBox>("gb_currvalues_turntable");
                // GetChildAtPoint returns the topmost child at that point, so this proves the
                // turntable box covers the usual group there.
                Assert.Same(turntable, ui.Get<TabPage>("tabPage3").GetChildAtPoint(turntable.Location + new Size(10, 10)));
                // With this layout the usual group carries the caption Last report.
                Assert.Equal("Last report", ui.Get<GroupBox>("gb_currvalues").Text);
                Assert.Equal(Color.Red, ui.Get<Panel>("pnl_c_1_t").BackColor);
            }
        }

        [Fact]
        public void ReadingsGoOnAfterReconnectOnceBoxesWereShownFromTheReaderThread()
        {
            using (var stub = StubModule.Start(intervalSeconds: 1))
            using (var ui = new FormDriver())
            {
                // The heat panels are hidden by a water reading before "Показания" has windows,
                // then shown by a heat reading; the 4-block box is shown by a Вертушка reading.
                ui.Connect(stub);
                ui.AddMeter(Water);
                Assert.True(ui.WaitFor(() => ui.Get<Label>("lb_currvolumeheatvalue").Text == "123.456 м³"), ui.Log);
                ui.ShowReadings();
                ui.AddMeter(Heat);
                Assert.True(ui.WaitFor(() => ui.Get<GroupBox>("gb_curr_ns_add").Visible), ui.Log);
                ui.AddMeter(Turntable);
                Assert.True(ui.WaitFor(() => ui.Get<Label>("lb_currvolumevalue_t").Text == "5.432 м³"), ui.Log);

                // After disconnecting and connecting again, six more rows in lv_find_meter show
                // that readings still flow on the new connection. The module's output is added to
                // the failure message.
                ui.Press("Bt_destroy_wmb_objClick");
                ui.Connect(stub);
                ListView rows = ui.Get<ListView>("lv_find_meter");
                int before = rows.Items.Count;
                Assert.True(ui.WaitFor(() => rows.Items.Count >= before + 6), ui.Log + "\n" + stub.Output);
            }
        }

        [Fact]
        public void BufferOverflowMakesTheFormCleanLostTelegrams()
        {
            // With overflow 0 the module keeps no unread telegram, so a transmission after the add
            // reports a buffer overflow. The form answers it by cleaning lost telegrams without
            // any button being pressed.
            using (var stub = StubModule.Start(intervalSeconds: 1, overflow: 0))
            using (var ui = new FormDriver())
            {
                ui.Connect(stub);
                ui.AddMeter(Water);
                Assert.True(ui.WaitForLog("Доступна телеграмма со статусом: [Переполнение буфера]"), ui.Log);
                Assert.True(ui.WaitForLog("Ответ на [Очистить потерянные телеграммы]: [Выполнено]"), ui.Log);
            }
        }

        [Fact]
        public void QuickSetupBuildsTheMeterFromTypeAndSerial()
        {
            using (var stub = StubModule.Start(intervalSeconds: 60))
            using (var ui = new FormDriver())
            {
                ui.Connect(stub);
                // PressExpectingMessage returns the text of the message box the handler shows.
                // Without a type chosen, the handler stops there.
                Assert.Equal("Выберите тип подключаемого измерителя", ui.PressExpectingMessage("Bt_meter_connectClick"));
                ui.Get<ComboBox>("cb_meter_type").SelectedItem = "Вертушка";
                ui.Get<TextBox>("tb_meter_serial").Text = "12a";
                Assert.Equal("Содержимое поля \"Серийный номер\" должно быть числом!", ui.PressExpectingMessage("Bt_meter_connectClick"));

                // Serial 12345 is padded to 00012345 and combined with the Вертушка version and
                // type, giving 5B4C 00012345 26 07.
                ui.Get<TextBox>("tb_meter_serial").Text = "12345";
                ui.Press("Bt_meter_connectClick");
                Assert.Equal(Turntable, ui.Get<TextBox>("tb_meteraddress").Text);
                // Quick setup first removes a meter by ID and then adds the new one, which is then
                // read at ID 00-01.
                Assert.True(ui.WaitForLog("Ответ на [Удалить измеритель по ID]: [Выполнено]"), ui.Log);
                Assert.True(ui.WaitForLog(AddAnswer), ui.Log);
                ui.Get<TextBox>("tb_ID_meterdevice").Text = "00-01";
                ui.Press("Bt_getaddressbyidClick");
                Assert.True(ui.WaitForLog("Ответ на [Прочитать идентификатор измерителя по ID]: [5B-4C-00-01-23-45-26-07]"), ui.Log);
            }
        }

        [Fact]
        public void FoundMeterConnectsAfterRemoveAllAndLeavesTheListWhenNotHeard()
        {
            // Kept out of a using block so the module can be disposed while the form is still
            // open, letting the form watch the meters fall silent.
            var stub = StubModule.Start(intervalSeconds: 1);
            using (var ui = new FormDriver())
            {
                ListView found = ui.Get<ListView>("lv_find_meter");
                try
                {
                    ui.Connect(stub);
                    Assert.True(ui.WaitFor(() => found.Items.ContainsKey(Heat)), ui.Log);
                    // The focused row decides which found meter the connect button uses.
                    found.Items[Heat].Focused = true;
                    ui.Press("Bt_find_meter_connectClick");
                    Assert.True(ui.WaitForLog("Ответ на [Удалить измеритель по ID]: [Выполнено]"), ui.Log);
                    Assert.True(ui.WaitForLog(AddAnswer), ui.Log);
                    Assert.Equal("подключен", found.Items[Heat].SubItems[2].Text);
                    Assert.True(ui.WaitFor(() => ui.Get<Label>("lb_identificator_meter_value").Text.Trim() == "87654321"), ui.Log);

                    ui.Press("Bt_find_meter_clearClick");
                    // Clearing empties the list at once, and meters that are still heard come
                    // back.
                    Assert.Equal(0, found.Items.Count);
                    Assert.True(ui.WaitFor(() => found.Items.ContainsKey(Water)), ui.Log);
                }
                finally
                {
                    stub.Dispose();
                }
                // With the module stopped and the timeout set to 1, meters no longer heard must
                // leave the list. The wait is given 15000 instead of its default.
                ui.Get<NumericUpDown>("numericUpDownTimeoutToKill").Value = 1;
                Assert.True(ui.WaitFor(() => found.Items.Count == 0, 15000));
            }
        }

        [Fact]
        public void ReportIsShownAndSavedToCsvAndAsdp()
        {
            // Both files are written beside the program, and the CSV name carries the device name,
            // here УРСВ-011. Deleting them first makes File.Exists prove that this run wrote them.
            string csv = Path.Combine(Application.StartupPath, "export_УРСВ-011.csv");
            string asdp = Path.Combine(Application.StartupPath, "export.asdp");
            File.Delete(csv);
            File.Delete(asdp);
            using (var stub = StubModule.Start(intervalSeconds: 1))
            using (var ui = new FormDriver())
            {
                // Reporting is switched on before any reading arrives.
                ui.Get<CheckBox>("cb_report").Checked = true;
                ui.Connect(stub);
                ui.AddMeter(Water);
                Assert.True(ui.WaitFor(() => ui.Get<Label>("lb_currvolumeheatvalue").Text == "123.456 м³" && File.Exists(asdp)), ui.Log);
                Assert.True(ui.WaitFor(() => ui.Get<Label>("lb_identificator_meter_value").Text == "12345678"), ui.Log);
                // The next reading comes after the identification has named the device.
                ListView found = ui.Get<ListView>("lv_find_meter");
                // The row count is taken now, so a larger count means a reading arrived after
                // identification.
                int rows = found.Items.Count;
                Assert.True(ui.WaitFor(() => found.Items.Count > rows), ui.Log);

                ui.Press("Bt_viewreportClick");
                // Viewing the report writes a header to the log and then each value on its own
                // line.
                Assert.Contains("*** Данные для отчета ***" + Environment.NewLine, ui.Log);
                Assert.Contains("12345678" + Environment.NewLine + "-68" + Environment.NewLine + "15.06.2025 10:30:00" + Environment.NewLine + "123.456 м³", ui.Log);

                ui.Press("Bt_savereportClick");
                // Two saves give three lines: the header written once, then one row per save.
                ui.Press("Bt_savereportClick");
                string[] lines = File.ReadAllLines(csv);
                Assert.Equal(3, lines.Length);
                Assert.StartsWith("Дата/время получения данных;Идентификатор;Уровень сигнала;Дата/время текущие;Объем текущий;", lines[0]);
                Assert.Contains(";12345678;-68;15.06.2025 10:30:00;123.456 м³;2400:00:00;2388:53:20;False;", lines[1]);
                // The second row must also carry 33 semicolons.
                Assert.Equal(33, lines[2].Split(';').Length - 1);

                XmlDocument xml = new XmlDocument();
                xml.Load(asdp);
                XmlNode response = xml.SelectSingleNode("/DataPackage/Responses/Response");
                // The ASDP file is XML and names the meter's full identifier in
                // DataPackage/Responses/Response/Ident.
                Assert.Equal(Water, response.SelectSingleNode("Ident").InnerText);
            }
            // The files are removed after the form is disposed, so they are not left behind for
            // the next run.
            File.Delete(csv);
            File.Delete(asdp);
        }
    }
}
