/*
 * Handles the meter side of the main form: radio answers from meters fill a list of found meters
 * and a combo box of addresses, and buttons send commands to remove or add meters on the module.
 * NewMeterAnswer stamps each list row with the time it was last heard, and TimerKillLostDeviceTick
 * drops rows whose stamp is older than TimeoutToKill seconds. The report buttons read the shared
 * CurrentReport, and SaveDataToXML appends received packets to an export file in the application
 * folder. Several handlers chain into others, so connect buttons first send the remove-all command
 * and then either add a meter or set NeedAddMeter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Threading;
using System.IO;
using System.Xml;
using Project_WMBus;

namespace Project_PELVOMEX_monitor
{
    public partial class MainForm : Form
    {
        // метод обработки новых данных от измерителя
        private void NewMeterAnswer(wMBusModule.Confirmation_LocalDataStruct Data, wMBusModule.IdentificatorStruct Address, byte Quality)
        {
            // Добавляем адрес в список доступных измрителей 
            if (!cb_available_meter.Items.Contains(Utils.ConvertByteArrayToHexString(Address._Identificator)))
            {
                // Every control change in this method goes through Invoke, which runs the delegate
                // on the thread that owns the control and waits for it to finish, so the method
                // can be called from a thread other than the UI thread.
                cb_available_meter.Invoke(new MethodInvoker(() => cb_available_meter.Items.Add(Utils.ConvertByteArrayToHexString(Address._Identificator))));
                // Quality is negated for display, so a Quality of 75 is logged as "-75 dBm".
                tb_answer.Invoke(new MethodInvoker(() => tb_answer.AppendText("Доступен новый измеритель c уровнем сигнала [" + Quality * -1 + " dBm]:" + Environment.NewLine)));
                tb_answer.Invoke(new MethodInvoker(() => tb_answer.AppendText(" Адрес: [" + BitConverter.ToString(Address._Identificator) + "]" + Environment.NewLine)));
                tb_answer.Invoke(new MethodInvoker(() => tb_answer.AppendText(" Сериный номер: [" + BitConverter.ToString(Address._IdentNumber) + "]" + Environment.NewLine)));
                tb_answer.Invoke(new MethodInvoker(() => tb_answer.AppendText(" Версия: [" + Address._Version + "]" + Environment.NewLine)));
                tb_answer.Invoke(new MethodInvoker(() => tb_answer.AppendText(" Тип: [" + EnumExtenders.ToStringXTranslate(Address._Type) + "]" + Environment.NewLine)));
                tb_answer.Invoke(new MethodInvoker(() => tb_answer.AppendText("Для подключения к нему, выберите его в списке \"Найденные измерители\"" + Environment.NewLine)));

                // Selects the first combo box entry, which is not always the address just added.
                cb_available_meter.Invoke(new MethodInvoker(() => cb_available_meter.SelectedIndex = 0));
            }

            // The row text is the hex of _IdentNumber when IsNewManufIdent holds for the
            // identificator, otherwise a UInt32 read from _Identificator starting at byte 2, shown
            // in decimal.
            ListViewItem lv_item = new ListViewItem(VzljotwMBusDevices.IsNewManufIdent(Address._Identificator) ? Utils.ConvertByteArrayToHexString(Address._IdentNumber) : Utils.BytesToUInt32(Address._Identificator, 2).ToString());

            // The hex identificator is the row key that Items.Find looks up below, so one meter
            // maps to one row however often it answers.
            lv_item.Name = Utils.ConvertByteArrayToHexString(Address._Identificator);
            // Looks up a display name by manufacturer ID (a UInt16 from byte 0), type and version;
            // with no match the translated type name is used instead. Any followed by First scans
            // the list twice for the same match.
            if (VzljotwMBusDevices.devices.Any(Tuple => Tuple.Item1 == Utils.BytesToUInt16(Address._ManufacturerID, 0) && Tuple.Item2 == Address._Type && Tuple.Item3 == Address._Version))
                lv_item.SubItems.Add(VzljotwMBusDevices.devices.First(Tuple => Tuple.Item1 == Utils.BytesToUInt16(Address._ManufacturerID, 0) && Tuple.Item2 == Address._Type && Tuple.Item3 == Address._Version).Item4);
            else
                lv_item.SubItems.Add(EnumExtenders.ToStringXTranslate(Address._Type));
            // Two empty subitems make sure index 3 exists for the last-seen time; index 2 is
            // blanked again by Bt_meter_connectClick.
            lv_item.SubItems.Add("");
            lv_item.SubItems.Add("");

            lv_find_meter.Invoke(new MethodInvoker(() =>
            {
                // ищем тот же пункт, если есть, то обновляем его, если нет, то добавляем новый пункт 
                ListViewItem[] lv_item_search = lv_find_meter.Items.Find(lv_item.Name, false);
                // For a new meter the prepared row is added. For a known meter only the existing
                // row's Tag and time column are refreshed, so its name and type columns keep their
                // first values.
                if (lv_item_search.Length < 1)
                {
                    lv_find_meter.Items.Add(lv_item);
                    // Tag holds the DateTime that TimerKillLostDeviceTick casts and compares, so
                    // every row added here must carry one.
                    lv_item.Tag = DateTime.Now;
                    lv_item.SubItems[3].Text = ((DateTime)lv_item.Tag).ToString();
                }
                else
                    foreach (ListViewItem lv_items in lv_item_search)
                    {
                        lv_items.Tag = DateTime.Now;
                        lv_items.SubItems[3].Text = ((DateTime)lv_items.Tag).ToString();
                    }
            }));
        }

        private void Bt_clear_available_meterClick(object sender, EventArgs e)
        {
            // Clears only the combo box of addresses; rows in lv_find_meter stay.
            cb_available_meter.Items.Clear();
        }

        private void Cb_available_meterSelectedIndexChanged(object sender, EventArgs e)
        {
        }

        private void Bt_removeallmeterdeviceClick(object sender, EventArgs e)
        {

            tb_answer.AppendText("Отправляем команду [Удалить все измерители]. ");
            // wMBusMod is null when there is no connection, and then only an error is logged.
            if (wMBusMod != null)
            {
                // The module is sent the fixed identifier FF-FF with the remove command; the log
                // line reports only whether the send call returned true.
                if (wMBusMod.Cmd_RemoveMeterDevice(Utils.ConvertHexStringToByteArray("FF-FF")))
                    tb_answer.AppendText("Команда отправлена." + Environment.NewLine);
                else
                    tb_answer.AppendText("Ошибка! Команда не отправлена." + Environment.NewLine);
            }
            else
                tb_answer.AppendText("Ошибка! Нет подключения!" + Environment.NewLine);


        }

        private void Bt_availablemeter_addClick(object sender, EventArgs e)
        {
             // Does nothing when the combo box text is empty.
             if (cb_available_meter.Text.Length > 0)
            {
                tb_answer.AppendText("Отправляем команду [Добавить измеритель с идентификатором и ключом шифрования]: [" + cb_available_meter.Text + "] [" + tb_enc_key.Text + "]. ");

                if (wMBusMod != null)
                {
                    // The combo box text and tb_enc_key text are converted from hex to bytes and
                    // passed with a null third argument.
                    if (wMBusMod.Cmd_AddMeterDevice(Utils.ConvertHexStringToByteArray(cb_available_meter.Text), Utils.ConvertHexStringToByteArray(tb_enc_key.Text), null))
                    {

                        tb_answer.AppendText("Команда отправлена." + Environment.NewLine);

                        // On success the address is taken out of the combo box, so the same meter
                        // is not offered again until a new answer adds it back.
                        cb_available_meter.Items.Remove(cb_available_meter.Text);
                    }
                    else
                        tb_answer.AppendText("Ошибка! Команда не отправлена." + Environment.NewLine);
                }
                else
                    tb_answer.AppendText("Ошибка! Нет подключения!" + Environment.NewLine);
            }
        }

        private void Bt_meter_connectClick(object sender, EventArgs e)
        {

            // Both checks return before any command is sent, so invalid input leaves the module
            // untouched.
            if (cb_meter_type.Text.Length == 0)
            {
                MessageBox.Show("Выберите тип подключаемого измерителя");
                return;
            }
            uint SN;
            // TryParse rejects empty text, signs, letters and values above 4294967295.
            if (!uint.TryParse(tb_meter_serial.Text, out SN))
            {
                MessageBox.Show("Содержимое поля \"Серийный номер\" должно быть числом!");
                return;
            }
            
            // The add step always runs after a remove-all command, so only the meter added below
            // stays registered.
            Bt_removeallmeterdeviceClick(sender, e);
            // Blocks the UI thread for two seconds between the remove and the add; the form does
            // not repaint meanwhile.
            Thread.Sleep(2000);
            tb_ad1.Text = "5B4C";

            // The serial is formatted as at least eight decimal digits, so 1234 becomes
            // "00001234", and that text goes to the hex-string converter; serials above 99999999
            // keep all their digits.
            byte[] buff = Utils.ConvertHexStringToByteArray(string.Format("{0:d8}", SN));
            tb_ad2.Text = Utils.ConvertByteArrayToHexString(buff);

            // Each meter type sets its own pair for tb_ad3 and tb_ad4; an unlisted type falls back
            // to the same pair as the first case.
            switch (cb_meter_type.Text)
            {
                case "УРСВ-011":
                    tb_ad3.Text = "24";
                    tb_ad4.Text = "07";
                    break;
                case "УРСВ-311":
                    tb_ad3.Text = "23";
                    tb_ad4.Text = "07";
                    break;
                case "ТСР-К":
                    tb_ad3.Text = "23";
                    tb_ad4.Text = "04";
                    break;
                case "Вертушка":
                    tb_ad3.Text = "26";
                    tb_ad4.Text = "07";
                    break;
                default:
                    tb_ad3.Text = "24";
                    tb_ad4.Text = "07";
                    break;
            };

            // Blanks column 2 of every found-meter row before the add.
            foreach (ListViewItem item in lv_find_meter.Items)
            {
                item.SubItems[2].Text = "";
                lb_identificator_meter_value.Text += " ";
            }

            // Runs the add handler after tb_ad1 to tb_ad4 have been filled, so it sees these
            // values in the fields.
            Bt_addmeterdevicewithkeyClick(sender, e);
        }

        private void Bt_find_meter_clearClick(object sender, EventArgs e)
        {
            // Clearing the rows also resets the last-seen stamps, since they live only in each
            // row's Tag.
            lv_find_meter.Items.Clear();
        }

        private void Bt_find_meter_connectClick(object sender, EventArgs e)
        {
            // Sets NeedAddMeter and sends remove-all; this handler adds no meter itself.
            NeedAddMeter = true;
            Bt_removeallmeterdeviceClick(sender, e);
        }

        private void Lv_find_meterDoubleClick(object sender, EventArgs e)
        {
            // Double-clicking a found meter acts the same as its connect button.
            Bt_find_meter_connectClick(sender, e);
        }

        private void TimerKillLostDeviceTick(object sender, EventArgs e)
        {
            DateTime tx = DateTime.MaxValue;
            foreach (ListViewItem item in lv_find_meter.Items)
            {
                // Each row's Tag is the time NewMeterAnswer last heard that meter.
                tx = (DateTime)item.Tag;
                // A row is dropped once it is more than TimeoutToKill seconds old: with a timeout
                // of 60, a meter last heard at 12:00:00 goes on the first tick after 12:01:00.
                if (tx.AddSeconds(TimeoutToKill) < DateTime.Now)
                    lv_find_meter.Items.Remove(item);
            }
        }

        private void NumericUpDownTimeoutToKillValueChanged(object sender, EventArgs e)
        {
            // Fractions are cut off, and a value outside 0 to 65535 makes ToUInt16 throw an
            // OverflowException.
            TimeoutToKill = decimal.ToUInt16(numericUpDownTimeoutToKill.Value);
        }

        private void Pb_logoDoubleClick(object sender, EventArgs e)
        {
            // Toggles tabPage2 by moving it between tc_main and tc_hide, so a double-click on the
            // logo shows or hides the page.
            tabPage2.Parent = tabPage2.Parent != tc_hide ? tc_hide : tc_main;
        }

        private void Bt_viewreportClick(object sender, EventArgs e)
        {
            // Logs only the received header fields and the current data, one value per line with
            // no labels; ArchData is not shown.
            tb_answer.AppendText("*** Данные для отчета ***" + Environment.NewLine);
            tb_answer.AppendText(CurrentReport.DateTimeReceive + Environment.NewLine);
            tb_answer.AppendText(CurrentReport.Ident + Environment.NewLine);
            tb_answer.AppendText(CurrentReport.SignalLevel + Environment.NewLine);
            tb_answer.AppendText(CurrentReport.CurrentData.DateTime + Environment.NewLine);
            tb_answer.AppendText(CurrentReport.CurrentData.Q_W + Environment.NewLine);
            tb_answer.AppendText(CurrentReport.CurrentData.WorkTime + Environment.NewLine);
            tb_answer.AppendText(CurrentReport.CurrentData.WorkTimeWOError + Environment.NewLine);
            tb_answer.AppendText(CurrentReport.CurrentData.NS1 + Environment.NewLine);
            tb_answer.AppendText(CurrentReport.CurrentData.NS2 + Environment.NewLine);
            tb_answer.AppendText(CurrentReport.CurrentData.NS3 + Environment.NewLine);
            tb_answer.AppendText(CurrentReport.CurrentData.NS4 + Environment.NewLine);
            tb_answer.AppendText(CurrentReport.CurrentData.NS5 + Environment.NewLine);
            tb_answer.AppendText(CurrentReport.CurrentData.NS6 + Environment.NewLine);
            tb_answer.AppendText(CurrentReport.CurrentData.NS7 + Environment.NewLine);
            tb_answer.AppendText(CurrentReport.CurrentData.NS8 + Environment.NewLine);
            tb_answer.AppendText(CurrentReport.CurrentData.NS9 + Environment.NewLine);
            tb_answer.AppendText(CurrentReport.CurrentData.NS10 + Environment.NewLine);
            tb_answer.AppendText(CurrentReport.CurrentData.NS11 + Environment.NewLine);
        }

        private void Bt_savereportClick(object sender, EventArgs e)
        {
            // A DeviceType of zero leaves the button with nothing to do.
            if (CurrentReport.DeviceType == 0) return;
            // The writer opens in append mode and creates the file if needed, which is why it
            // comes before FileInfo: Length would throw on a file that does not exist.
            StreamWriter writer = new StreamWriter(Application.StartupPath + @"\export_" + CurrentReport.DeviceName + ".csv", true, Encoding.UTF8);
            FileInfo info = new FileInfo(Application.StartupPath + @"\export_" + CurrentReport.DeviceName + ".csv");
            // A header is written only into an empty file, chosen by device type and then by
            // Version 38.
            if (info.Length == 0)
            {
                if (CurrentReport.DeviceType == wMBusModule.DeviceTypeCode.Heat)
                    writer.WriteLine("Дата/время получения данных;Идентификатор;Уровень сигнала;Дата/время текущие;Тепло текущее;Общее время наработки текущее;Общее время работы без ошибок текущее;НС1 текущая;НС2 текущая;НС3 текущая;НС4 текущая;НС5 текущая;НС6 текущая;НС7 текущая;НС8 текущая;НС9 текущая;НС10 текущая;НС11 текущая;Дата/время последней месячной архивной записи;Тепло арх. записи;Время наработки арх. записи;Время работы без ошибок арх. записи;НС1 арх. записи;НС2 арх. записи;НС3 арх. записи;НС4 арх. записи;НС5 арх. записи;НС6 арх. записи;НС7 арх. записи;НС8 арх. записи;НС9 арх. записи;НС10 арх. записи;НС11 арх. записи;");
                else
                    if (CurrentReport.Version == 38)
                    writer.WriteLine("Дата/время получения данных;Идентификатор;Уровень сигнала;Объем текущий;Общее время наработки текущее;Общее время работы без ошибок текущее;НС1 текущая;");
                else
                    writer.WriteLine("Дата/время получения данных;Идентификатор;Уровень сигнала;Дата/время текущие;Объем текущий;Общее время наработки текущее;Общее время работы без ошибок текущее;НС1 текущая;НС2 текущая;НС3 текущая;НС4 текущая;НС5 текущая;НС6 текущая;НС7 текущая;НС8 текущая;НС9 текущая;НС10 текущая;НС11 текущая;Дата/время последней месячной архивной записи;Объем арх. записи;Время наработки арх. записи;Время работы без ошибок арх. записи;НС1 арх. записи;НС2 арх. записи;НС3 арх. записи;НС4 арх. записи;НС5 арх. записи;НС6 арх. записи;НС7 арх. записи;НС8 арх. записи;НС9 арх. записи;НС10 арх. записи;НС11 арх. записи;");
            }
            // The row layout depends only on Version, not on DeviceType: version 38 writes seven
            // fields with no date/time or archive data.
            if (CurrentReport.Version == 38)
                writer.WriteLine(CurrentReport.DateTimeReceive + ";" +
                    CurrentReport.Ident + ";" +
                    CurrentReport.SignalLevel + ";" +
                    CurrentReport.CurrentData.Q_W + ";" +
                    CurrentReport.CurrentData.WorkTime + ";" +
                    CurrentReport.CurrentData.WorkTimeWOError + ";" +
                    CurrentReport.CurrentData.NS1 + ";");
            else
                writer.WriteLine(CurrentReport.DateTimeReceive + ";" +
                    CurrentReport.Ident + ";" +
                    CurrentReport.SignalLevel + ";" +
                    CurrentReport.CurrentData.DateTime + ";" +
                    CurrentReport.CurrentData.Q_W + ";" +
                    CurrentReport.CurrentData.WorkTime + ";" +
                    CurrentReport.CurrentData.WorkTimeWOError + ";" +
                    CurrentReport.CurrentData.NS1 + ";" +
                    CurrentReport.CurrentData.NS2 + ";" +
                    CurrentReport.CurrentData.NS3 + ";" +
                    CurrentReport.CurrentData.NS4 + ";" +
                    CurrentReport.CurrentData.NS5 + ";" +
                    CurrentReport.CurrentData.NS6 + ";" +
                    CurrentReport.CurrentData.NS7 + ";" +
                    CurrentReport.CurrentData.NS8 + ";" +
                    CurrentReport.CurrentData.NS9 + ";" +
                    CurrentReport.CurrentData.NS10 + ";" +
                    CurrentReport.CurrentData.NS11 + ";" +
                    CurrentReport.ArchData.DateTime + ";" +
                    CurrentReport.ArchData.Q_W + ";" +
                    CurrentReport.ArchData.WorkTime + ";" +
                    CurrentReport.ArchData.WorkTimeWOError + ";" +
                    CurrentReport.ArchData.NS1 + ";" +
                    CurrentReport.ArchData.NS2 + ";" +
                    CurrentReport.ArchData.NS3 + ";" +
                    CurrentReport.ArchData.NS4 + ";" +
                    CurrentReport.ArchData.NS5 + ";" +
                    CurrentReport.ArchData.NS6 + ";" +
                    CurrentReport.ArchData.NS7 + ";" +
                    CurrentReport.ArchData.NS8 + ";" +
                    CurrentReport.ArchData.NS9 + ";" +
                    CurrentReport.ArchData.NS10 + ";" +
                    CurrentReport.ArchData.NS11 + ";");
            // Close flushes the buffered text; every row goes in as a new line with ";" after each
            // field.
            writer.Close();
        }

        private void Pb_logoClick(object sender, EventArgs e)
        {

        }

        private void SaveDataToXML(ReceiveDataStruct Report)
        {
            // Nothing is saved unless the report check box is ticked.
            if (!cb_report.Checked) return;
            XmlDocument xDoc = new XmlDocument();
            // With no resolver, loading the file does not fetch any external resources it refers
            // to.
            xDoc.XmlResolver = null;
            XmlNode mainNode, responseNodes;
            // On first use a file holding only a DataPackage root with Version 1.0 and an empty
            // Responses element is saved, so the load below always finds a file.
            if (!File.Exists(Application.StartupPath + @"\export.asdp"))
            {
                xDoc.CreateXmlDeclaration("1.0", "UTF-8", null);
                //строка: <DataPackage Version="1.0">
                mainNode = xDoc.CreateElement("DataPackage");
                XmlAttribute Attrib = xDoc.CreateAttribute("Version");
                Attrib.Value = "1.0";
                mainNode.Attributes.Append(Attrib);
                xDoc.AppendChild(mainNode);

                //строка: <Responses>
                responseNodes = xDoc.CreateElement("Responses");
                mainNode.AppendChild(responseNodes);

                xDoc.Save(Application.StartupPath + @"\export.asdp");
            }
            xDoc.Load(Application.StartupPath + @"\export.asdp");
            mainNode = null;
            // The root and Responses nodes are found by name; if either is missing the packet is
            // dropped without any message.
            foreach (XmlNode x in xDoc.ChildNodes)
                if (x.Name == "DataPackage")
                {
                    mainNode = x;
                    break;
                }
            if (mainNode == null) return;
            responseNodes = null;
            foreach (XmlNode x in mainNode.ChildNodes)
                if (x.Name == "Responses")
                {
                    responseNodes = x;
                    break;
                }
            if (responseNodes == null) return;
            XmlNode subNode1;

            //строка: <Response>
            XmlNode responseNode = xDoc.CreateElement("Response");

            //строка: <TimeReceived>...</TimeReceived>
            subNode1 = xDoc.CreateElement("TimeReceived");
            // The format gives day.month.year, 24-hour time with seven fraction digits, the word
            // UTC in quotes and then the offset from zzz, such as +03:00.
            subNode1.InnerText = Report.DateTimeReceive.ToString("dd.MM.yyyy HH:mm:ss.fffffff \"UTC\"zzz");
            responseNode.AppendChild(subNode1);

            //строка: <Ident>...</Ident>
            subNode1 = xDoc.CreateElement("Ident");
            subNode1.InnerText = Report.FullIdent;
            responseNode.AppendChild(subNode1);

            //строка: <Data>...</Data>
            subNode1 = xDoc.CreateElement("Data");
            // RAWdata is stored as element text, so XmlDocument escapes any markup characters in
            // it.
            subNode1.InnerText = Report.RAWdata;
            responseNode.AppendChild(subNode1);

            //конец строки: </Response>
            responseNodes.AppendChild(responseNode);
            // The whole document is loaded and saved again for each packet, so each save rewrites
            // every earlier response.
            xDoc.Save(Application.StartupPath + @"\export.asdp");
        }

        private void Lb_identificator_meter_valueClick(object sender, EventArgs e)
        {

        }

        protected override void Dispose(bool disposing)
        {
            // Components are disposed only on an explicit Dispose, not from a finalizer; the base
            // Form then frees its own resources.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

    }
}
