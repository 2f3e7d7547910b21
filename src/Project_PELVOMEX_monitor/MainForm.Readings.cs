/*
 * Turns a parsed wireless M-Bus answer into on-screen readings and one new table row. The receive
 * callback gets the answer header and its array of data blocks. The block count picks one of two
 * fixed layouts. For each block, its DIF length, and for some blocks its VIF, decides whether the
 * value is decoded, shown as "No data", or left as it was. Every control write is marshalled with
 * Invoke, and each CurrentReport reading is then copied back from that control's text or panel
 * colour, so the stored readings match what the form shows.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Project_WMBus;
namespace Project_PELVOMEX_monitor
{
    public partial class MainForm : Form
    {
                /// <summary>
                /// Handles one complete answer telegram. It runs off the UI thread, so every
                /// control change goes through Invoke. VDBs are read by position, and the array
                /// length alone picks the layout: 10 blocks give current and archive readings, 4
                /// blocks give a last report. Any other length, and any _AskType other than
                /// Confirmation or LOCAL_DATA, leaves the form and the table unchanged.
                /// </summary>
                private void ReceiveAWholeTelegramAnswer(wMBusModule.Confirmation_LocalDataStruct Data, wMBusModule.VDBStruct[] VDBs)
        {
            #region без ответа
            // An _AskType of Confirmation means no reply came. Only the answer box changes, and the
            // previous readings stay on screen.
            if (Data._AskType == wMBusModule.Command.Confirmation)
            {
                tb_answer.Invoke(new MethodInvoker(delegate { tb_answer.Text = "No answer"; }));
            }
            #endregion
            #region ответ получен
            else if (Data._AskType == wMBusModule.Command.LOCAL_DATA)
            {
                // Two separate Invoke calls run in order: the box is first emptied, then gets the
                // header line. This happens for every LOCAL_DATA answer, before the block count is
                // checked.
                tb_answer.Invoke(new MethodInvoker(delegate { tb_answer.Text = ""; }));
                tb_answer.Invoke(new MethodInvoker(delegate { tb_answer.Text += "Ответ на запрос данных на момент:\r\n"; }));

                // The raw hex dump is stored before a layout is chosen, so RAWdata changes for any
                // LOCAL_DATA answer, even one whose block count matches neither layout.
                CurrentReport.RAWdata = Utils.ConvertByteArrayToHexString(Data._DataReverse);
                #region разбор полученных данных
                #region данные от плиточного счетчика
                // Ten blocks: indices 0 to 4 are the current set (date/time, value, two second
                // counters, flags), and 5 to 9 repeat that order for the archive set. The 10 and 4
                // checks are separate ifs, but a length can match only one.
                if (VDBs.Length == 10)
                {
                    gb_currvalues.Invoke(new MethodInvoker(delegate { gb_currvalues.Text = "Current values"; }));
                    gb_archvalues.Invoke(new MethodInvoker(delegate { gb_archvalues.Text = "Archive values"; }));
                    // The turntable group is hidden here and shown by the 4-block layout, so only
                    // one set of current-value controls is visible after an answer.
                    this.Invoke(new MethodInvoker(delegate { gb_currvalues_turntable.Visible = false; }));

                    // The receive time is the local clock when the answer is parsed, not a value
                    // taken from the telegram.
                    CurrentReport.DateTimeReceive = DateTime.Now;
                    #region блок текущих данных
                    // The date is decoded only when all three DIF/VIF tests pass. A block with
                    // another length, or a 48-bit block with a different VIF, matches neither
                    // branch and leaves the label's previous text in place.
                    if (VDBs[0]._DIF._Length == wMBusModule.DataLengthAndCodingCode.i48bit && VDBs[0]._VIF._UnitAndMultiplier == wMBusModule.PrimaryVIFCode.DateTime && VDBs[0]._VIF._AdditionalDataType == wMBusModule.AdditionalDataTypeCode.TypeI)
                    {
                        lb_currtimevalue.Invoke(new MethodInvoker(delegate { lb_currtimevalue.Text = Utils.ConvertDateTimeFormatToString(VDBs[0]._Data); }));
                    }
                    else if (VDBs[0]._DIF._Length == wMBusModule.DataLengthAndCodingCode.NoData)
                    {
                        // NoData replaces any earlier time with a fixed marker, whereas a
                        // mismatched block leaves the old text.
                        lb_currtimevalue.Invoke(new MethodInvoker(delegate { lb_currtimevalue.Text = "No data"; }));
                    }
                    // Control.Invoke waits until the delegate has run on the UI thread, so the
                    // Text read here is the one just set, or the old text when neither branch ran.
                    CurrentReport.CurrentData.DateTime = lb_currtimevalue.Text;

                    if (VDBs[1]._DIF._Length == wMBusModule.DataLengthAndCodingCode.i64bit)
                    {
                        // getValueAndMeasure builds the displayed string from the raw bytes using
                        // this block's VIF.
                        lb_currvolumeheatvalue.Invoke(new MethodInvoker(delegate { lb_currvolumeheatvalue.Text = VDBs[1]._VIF.getValueAndMeasure(VDBs[1]._Data); }));
                    }
                    else if (VDBs[1]._DIF._Length == wMBusModule.DataLengthAndCodingCode.NoData)
                    {
                        lb_currvolumeheatvalue.Invoke(new MethodInvoker(delegate { lb_currvolumeheatvalue.Text = "No data"; }));
                    }
                    // Stored as display text with its unit, not as a number.
                    CurrentReport.CurrentData.Q_W = lb_currvolumeheatvalue.Text;

                    if (VDBs[2]._DIF._Length == wMBusModule.DataLengthAndCodingCode.i32bit)
                    {
                        // The first four bytes of _Data are read as an unsigned count of seconds,
                        // in the machine's byte order. For example, 90061 s becomes 1 day 1 h 1
                        // min 1 s.
                        TimeSpan TS = new TimeSpan(0, 0, (int)BitConverter.ToUInt32(VDBs[2]._Data, 0));
                        // Hours are the truncated TotalHours, so days fold into the hour field:
                        // 90061 s gives 25.0169 h, shown as "25:01:01". The backslash escapes the
                        // colon, which a custom TimeSpan format requires.
                        lb_currontimevalue.Invoke(new MethodInvoker(delegate { lb_currontimevalue.Text = ((long)TS.TotalHours).ToString() + ":" + TS.ToString("mm\\:ss"); }));
                    }
                    else if (VDBs[2]._DIF._Length == wMBusModule.DataLengthAndCodingCode.NoData)
                    {
                        lb_currontimevalue.Invoke(new MethodInvoker(delegate { lb_currontimevalue.Text = "No data"; }));
                    }
                    // The report keeps the formatted hours:mm:ss string, not the raw second count.
                    CurrentReport.CurrentData.WorkTime = lb_currontimevalue.Text;

                    if (VDBs[3]._DIF._Length == wMBusModule.DataLengthAndCodingCode.i32bit)
                    {
                        TimeSpan TS = new TimeSpan(0, 0, (int)BitConverter.ToUInt32(VDBs[3]._Data, 0));
                        // Same hours:mm:ss format as the counter above, applied to block 3.
                        lb_currworktimevalue.Invoke(new MethodInvoker(delegate { lb_currworktimevalue.Text = ((long)TS.TotalHours).ToString() + ":" + TS.ToString("mm\\:ss"); }));
                    }
                    else if (VDBs[3]._DIF._Length == wMBusModule.DataLengthAndCodingCode.NoData)
                    {
                        lb_currworktimevalue.Invoke(new MethodInvoker(delegate { lb_currworktimevalue.Text = "No data"; }));
                    }
                    // Block 3 feeds WorkTimeWOError and block 2 feeds WorkTime; swapping the
                    // indices would swap the two report columns.
                    CurrentReport.CurrentData.WorkTimeWOError = lb_currworktimevalue.Text;
                    #region блок флагов
                    // The flags are decoded only for a 16-bit block with a second-extension VIF
                    // and at least one VIFE. The first VIFE must also be 23. If any test fails and
                    // the length is not NoData, the panels keep their previous colours.
                    if (VDBs[4]._DIF._Length == wMBusModule.DataLengthAndCodingCode.i16bit && VDBs[4]._VIF._UnitAndMultiplier == wMBusModule.PrimaryVIFCode.SecondExtensionOfVIFCodes && VDBs[4]._VIFEs.Length > 0)
                    {
                        if (VDBs[4]._VIFEs[0]._UnitAndMultiplier == 23)
                        {
                            // The 16-bit payload is read as the NS flag set. Each panel turns
                            // Green when its flag is present and Red when it is absent. No panel
                            // numbered 6 or 7 is updated here.
                            VzljotwMBusDevices.NS NSFlags = (VzljotwMBusDevices.NS)BitConverter.ToUInt16(VDBs[4]._Data, 0);
                            pnl_c_0.Invoke(new MethodInvoker(delegate { if (NSFlags.HasFlag(VzljotwMBusDevices.NS.ERROR_TDC)) { pnl_c_0.BackColor = Color.Green; } else { pnl_c_0.BackColor = Color.Red; } }));
                            pnl_c_1.Invoke(new MethodInvoker(delegate { if (NSFlags.HasFlag(VzljotwMBusDevices.NS.SVS_ALARM)) { pnl_c_1.BackColor = Color.Green; } else { pnl_c_1.BackColor = Color.Red; } }));
                            pnl_c_2.Invoke(new MethodInvoker(delegate { if (NSFlags.HasFlag(VzljotwMBusDevices.NS.NO_UZS)) { pnl_c_2.BackColor = Color.Green; } else { pnl_c_2.BackColor = Color.Red; } }));
                            pnl_c_3.Invoke(new MethodInvoker(delegate { if (NSFlags.HasFlag(VzljotwMBusDevices.NS.OVF_QT)) { pnl_c_3.BackColor = Color.Green; } else { pnl_c_3.BackColor = Color.Red; } }));
                            pnl_c_4.Invoke(new MethodInvoker(delegate { if (NSFlags.HasFlag(VzljotwMBusDevices.NS.OVF_QLIM_HIGH1)) { pnl_c_4.BackColor = Color.Green; } else { pnl_c_4.BackColor = Color.Red; } }));
                            pnl_c_5.Invoke(new MethodInvoker(delegate { if (NSFlags.HasFlag(VzljotwMBusDevices.NS.OVF_QLIM_LOW1)) { pnl_c_5.BackColor = Color.Green; } else { pnl_c_5.BackColor = Color.Red; } }));
                            pnl_c_8.Invoke(new MethodInvoker(delegate { if (NSFlags.HasFlag(VzljotwMBusDevices.NS.PT1_OBR)) { pnl_c_8.BackColor = Color.Green; } else { pnl_c_8.BackColor = Color.Red; } }));
                            pnl_c_9.Invoke(new MethodInvoker(delegate { if (NSFlags.HasFlag(VzljotwMBusDevices.NS.PT1_KZ)) { pnl_c_9.BackColor = Color.Green; } else { pnl_c_9.BackColor = Color.Red; } }));
                            pnl_c_10.Invoke(new MethodInvoker(delegate { if (NSFlags.HasFlag(VzljotwMBusDevices.NS.PT2_OBR)) { pnl_c_10.BackColor = Color.Green; } else { pnl_c_10.BackColor = Color.Red; } }));
                            pnl_c_11.Invoke(new MethodInvoker(delegate { if (NSFlags.HasFlag(VzljotwMBusDevices.NS.PT2_KZ)) { pnl_c_11.BackColor = Color.Green; } else { pnl_c_11.BackColor = Color.Red; } }));
                            pnl_c_12.Invoke(new MethodInvoker(delegate { if (NSFlags.HasFlag(VzljotwMBusDevices.NS.T1_MINUS_T2_LESS_dT)) { pnl_c_12.BackColor = Color.Green; } else { pnl_c_12.BackColor = Color.Red; } }));
                        }
                    }
                    else if (VDBs[4]._DIF._Length == wMBusModule.DataLengthAndCodingCode.NoData)
                    {
                        // A NoData flag block greys every current-set panel, and the report step
                        // below reads grey as false.
                        pnl_c_0.Invoke(new MethodInvoker(delegate { pnl_c_0.BackColor = Color.Gray; }));
                        pnl_c_1.Invoke(new MethodInvoker(delegate { pnl_c_1.BackColor = Color.Gray; }));
                        pnl_c_2.Invoke(new MethodInvoker(delegate { pnl_c_2.BackColor = Color.Gray; }));
                        pnl_c_3.Invoke(new MethodInvoker(delegate { pnl_c_3.BackColor = Color.Gray; }));
                        pnl_c_4.Invoke(new MethodInvoker(delegate { pnl_c_4.BackColor = Color.Gray; }));
                        pnl_c_5.Invoke(new MethodInvoker(delegate { pnl_c_5.BackColor = Color.Gray; }));
                        pnl_c_8.Invoke(new MethodInvoker(delegate { pnl_c_8.BackColor = Color.Gray; }));
                        pnl_c_9.Invoke(new MethodInvoker(delegate { pnl_c_9.BackColor = Color.Gray; }));
                        pnl_c_10.Invoke(new MethodInvoker(delegate { pnl_c_10.BackColor = Color.Gray; }));
                        pnl_c_11.Invoke(new MethodInvoker(delegate { pnl_c_11.BackColor = Color.Gray; }));
                        pnl_c_12.Invoke(new MethodInvoker(delegate { pnl_c_12.BackColor = Color.Gray; }));

                    }
                    // Report flags are read back from the panel colours after the Invokes finish.
                    // Only Green gives true, so Red and Gray both store false. NS1 to NS11 map in
                    // order to panels 0-5 and 8-12.
                    CurrentReport.CurrentData.NS1 = (pnl_c_0.BackColor == Color.Green);
                    CurrentReport.CurrentData.NS2 = (pnl_c_1.BackColor == Color.Green);
                    CurrentReport.CurrentData.NS3 = (pnl_c_2.BackColor == Color.Green);
                    CurrentReport.CurrentData.NS4 = (pnl_c_3.BackColor == Color.Green);
                    CurrentReport.CurrentData.NS5 = (pnl_c_4.BackColor == Color.Green);
                    CurrentReport.CurrentData.NS6 = (pnl_c_5.BackColor == Color.Green);
                    CurrentReport.CurrentData.NS7 = (pnl_c_8.BackColor == Color.Green);
                    CurrentReport.CurrentData.NS8 = (pnl_c_9.BackColor == Color.Green);
                    CurrentReport.CurrentData.NS9 = (pnl_c_10.BackColor == Color.Green);
                    CurrentReport.CurrentData.NS10 = (pnl_c_11.BackColor == Color.Green);
                    CurrentReport.CurrentData.NS11 = (pnl_c_12.BackColor == Color.Green);
                    #endregion
                    #endregion
                    #region блок архивных данных
                    // The archive set applies the same tests as the current set to blocks 5 to 9,
                    // writing to the lb_arch* labels and to ArchData.
                    if (VDBs[5]._DIF._Length == wMBusModule.DataLengthAndCodingCode.i48bit && VDBs[5]._VIF._UnitAndMultiplier == wMBusModule.PrimaryVIFCode.DateTime && VDBs[5]._VIF._AdditionalDataType == wMBusModule.AdditionalDataTypeCode.TypeI)
                    {
                        lb_archtimevalue.Invoke(new MethodInvoker(delegate { lb_archtimevalue.Text = Utils.ConvertDateTimeFormatToString(VDBs[5]._Data); }));
                    }
                    else if (VDBs[5]._DIF._Length == wMBusModule.DataLengthAndCodingCode.NoData)
                    {
                        lb_archtimevalue.Invoke(new MethodInvoker(delegate { lb_archtimevalue.Text = "No data"; }));
                    }
                    CurrentReport.ArchData.DateTime = lb_archtimevalue.Text;

                    // Block 6 follows the same 64-bit rule as block 1; any other length that is
                    // not NoData leaves the previous archive value.
                    if (VDBs[6]._DIF._Length == wMBusModule.DataLengthAndCodingCode.i64bit)
                    {
                        lb_archvolumeheatvalue.Invoke(new MethodInvoker(delegate { lb_archvolumeheatvalue.Text = VDBs[6]._VIF.getValueAndMeasure(VDBs[6]._Data); }));
                    }
                    else if (VDBs[6]._DIF._Length == wMBusModule.DataLengthAndCodingCode.NoData)
                    {
                        lb_archvolumeheatvalue.Invoke(new MethodInvoker(delegate { lb_archvolumeheatvalue.Text = "No data"; }));
                    }
                    CurrentReport.ArchData.Q_W = lb_archvolumeheatvalue.Text;

                    if (VDBs[7]._DIF._Length == wMBusModule.DataLengthAndCodingCode.i32bit)
                    {
                        // Archive counters decode exactly like the current ones: four bytes read
                        // as seconds, then shown as total hours:mm:ss.
                        TimeSpan TS = new TimeSpan(0, 0, (int)BitConverter.ToUInt32(VDBs[7]._Data, 0));
                        lb_archontimevalue.Invoke(new MethodInvoker(delegate { lb_archontimevalue.Text = ((long)TS.TotalHours).ToString() + ":" + TS.ToString("mm\\:ss"); }));
                    }
                    else if (VDBs[7]._DIF._Length == wMBusModule.DataLengthAndCodingCode.NoData)
                    {
                        lb_archontimevalue.Invoke(new MethodInvoker(delegate { lb_archontimevalue.Text = "No data"; }));
                    }
                    CurrentReport.ArchData.WorkTime = lb_archontimevalue.Text;

                    if (VDBs[8]._DIF._Length == wMBusModule.DataLengthAndCodingCode.i32bit)
                    {
                        TimeSpan TS = new TimeSpan(0, 0, (int)BitConverter.ToUInt32(VDBs[8]._Data, 0));
                        lb_archworktimevalue.Invoke(new MethodInvoker(delegate { lb_archworktimevalue.Text = ((long)TS.TotalHours).ToString() + ":" + TS.ToString("mm\\:ss"); }));
                    }
                    else if (VDBs[8]._DIF._Length == wMBusModule.DataLengthAndCodingCode.NoData)
                    {
                        lb_archworktimevalue.Invoke(new MethodInvoker(delegate { lb_archworktimevalue.Text = "No data"; }));
                    }
                    CurrentReport.ArchData.WorkTimeWOError = lb_archworktimevalue.Text;
                    #region блок флагов
                    // Archive flags follow the current-flag rules, including the VIFE check below,
                    // but drive the pnl_a_* panels.
                    if (VDBs[9]._DIF._Length == wMBusModule.DataLengthAndCodingCode.i16bit && VDBs[9]._VIF._UnitAndMultiplier == wMBusModule.PrimaryVIFCode.SecondExtensionOfVIFCodes && VDBs[9]._VIFEs.Length > 0)
                    {
                        if (VDBs[9]._VIFEs[0]._UnitAndMultiplier == 23)
                        {
                            VzljotwMBusDevices.NS NSFlags = (VzljotwMBusDevices.NS)BitConverter.ToUInt16(VDBs[9]._Data, 0);
                            pnl_a_0.Invoke(new MethodInvoker(delegate { if (NSFlags.HasFlag(VzljotwMBusDevices.NS.ERROR_TDC)) { pnl_a_0.BackColor = Color.Green; } else { pnl_a_0.BackColor = Color.Red; } }));
                            pnl_a_1.Invoke(new MethodInvoker(delegate { if (NSFlags.HasFlag(VzljotwMBusDevices.NS.SVS_ALARM)) { pnl_a_1.BackColor = Color.Green; } else { pnl_a_1.BackColor = Color.Red; } }));
                            pnl_a_2.Invoke(new MethodInvoker(delegate { if (NSFlags.HasFlag(VzljotwMBusDevices.NS.NO_UZS)) { pnl_a_2.BackColor = Color.Green; } else { pnl_a_2.BackColor = Color.Red; } }));
                            pnl_a_3.Invoke(new MethodInvoker(delegate { if (NSFlags.HasFlag(VzljotwMBusDevices.NS.OVF_QT)) { pnl_a_3.BackColor = Color.Green; } else { pnl_a_3.BackColor = Color.Red; } }));
                            pnl_a_4.Invoke(new MethodInvoker(delegate { if (NSFlags.HasFlag(VzljotwMBusDevices.NS.OVF_QLIM_HIGH1)) { pnl_a_4.BackColor = Color.Green; } else { pnl_a_4.BackColor = Color.Red; } }));
                            pnl_a_5.Invoke(new MethodInvoker(delegate { if (NSFlags.HasFlag(VzljotwMBusDevices.NS.OVF_QLIM_LOW1)) { pnl_a_5.BackColor = Color.Green; } else { pnl_a_5.BackColor = Color.Red; } }));
                            pnl_a_8.Invoke(new MethodInvoker(delegate { if (NSFlags.HasFlag(VzljotwMBusDevices.NS.PT1_OBR)) { pnl_a_8.BackColor = Color.Green; } else { pnl_a_8.BackColor = Color.Red; } }));
                            pnl_a_9.Invoke(new MethodInvoker(delegate { if (NSFlags.HasFlag(VzljotwMBusDevices.NS.PT1_KZ)) { pnl_a_9.BackColor = Color.Green; } else { pnl_a_9.BackColor = Color.Red; } }));
                            pnl_a_10.Invoke(new MethodInvoker(delegate { if (NSFlags.HasFlag(VzljotwMBusDevices.NS.PT2_OBR)) { pnl_a_10.BackColor = Color.Green; } else { pnl_a_10.BackColor = Color.Red; } }));
                            pnl_a_11.Invoke(new MethodInvoker(delegate { if (NSFlags.HasFlag(VzljotwMBusDevices.NS.PT2_KZ)) { pnl_a_11.BackColor = Color.Green; } else { pnl_a_11.BackColor = Color.Red; } }));
                            pnl_a_12.Invoke(new MethodInvoker(delegate { if (NSFlags.HasFlag(VzljotwMBusDevices.NS.T1_MINUS_T2_LESS_dT)) { pnl_a_12.BackColor = Color.Green; } else { pnl_a_12.BackColor = Color.Red; } }));
                        }
                    }
                    else if (VDBs[9]._DIF._Length == wMBusModule.DataLengthAndCodingCode.NoData)
                    {
                        // Greys only the archive panels; the current-set panels keep the colours
                        // set from block 4.
                        pnl_a_0.Invoke(new MethodInvoker(delegate { pnl_a_0.BackColor = Color.Gray; }));
                        pnl_a_1.Invoke(new MethodInvoker(delegate { pnl_a_1.BackColor = Color.Gray; }));
                        pnl_a_2.Invoke(new MethodInvoker(delegate { pnl_a_2.BackColor = Color.Gray; }));
                        pnl_a_3.Invoke(new MethodInvoker(delegate { pnl_a_3.BackColor = Color.Gray; }));
                        pnl_a_4.Invoke(new MethodInvoker(delegate { pnl_a_4.BackColor = Color.Gray; }));
                        pnl_a_5.Invoke(new MethodInvoker(delegate { pnl_a_5.BackColor = Color.Gray; }));
                        pnl_a_8.Invoke(new MethodInvoker(delegate { pnl_a_8.BackColor = Color.Gray; }));
                        pnl_a_9.Invoke(new MethodInvoker(delegate { pnl_a_9.BackColor = Color.Gray; }));
                        pnl_a_10.Invoke(new MethodInvoker(delegate { pnl_a_10.BackColor = Color.Gray; }));
                        pnl_a_11.Invoke(new MethodInvoker(delegate { pnl_a_11.BackColor = Color.Gray; }));
                        pnl_a_12.Invoke(new MethodInvoker(delegate { pnl_a_12.BackColor = Color.Gray; }));

                    }
                    // Mapped into ArchData the same way as the current flags: Green is true, Red
                    // or Gray is false.
                    CurrentReport.ArchData.NS1 = (pnl_a_0.BackColor == Color.Green);
                    CurrentReport.ArchData.NS2 = (pnl_a_1.BackColor == Color.Green);
                    CurrentReport.ArchData.NS3 = (pnl_a_2.BackColor == Color.Green);
                    CurrentReport.ArchData.NS4 = (pnl_a_3.BackColor == Color.Green);
                    CurrentReport.ArchData.NS5 = (pnl_a_4.BackColor == Color.Green);
                    CurrentReport.ArchData.NS6 = (pnl_a_5.BackColor == Color.Green);
                    CurrentReport.ArchData.NS7 = (pnl_a_8.BackColor == Color.Green);
                    CurrentReport.ArchData.NS8 = (pnl_a_9.BackColor == Color.Green);
                    CurrentReport.ArchData.NS9 = (pnl_a_10.BackColor == Color.Green);
                    CurrentReport.ArchData.NS10 = (pnl_a_11.BackColor == Color.Green);
                    CurrentReport.ArchData.NS11 = (pnl_a_12.BackColor == Color.Green);
                    #endregion
                    #endregion
                    #region запись данных в таблицу
                    // One row is added per 10-block answer, built from CurrentReport after all its
                    // fields above have been written, so the row reflects the report at this
                    // moment.
                    lv_find_meter.Invoke(new MethodInvoker(delegate { lv_find_meter.Items.Add(CurrentReport.toListViewItem()); }));
                    #endregion
                }
                #endregion
                #region данные от турникетного счетчика
                // Four blocks: value at 0, two second counters at 1 and 2, flags at 3. There is no
                // date/time block, and neither CurrentData.DateTime nor ArchData is written here,
                // so both keep whatever CurrentReport already held.
                if (VDBs.Length == 4)
                {
                    // The shared group boxes are retitled for this layout, and the controls with
                    // the _t suffix carry the readings.
                    gb_currvalues.Invoke(new MethodInvoker(delegate { gb_currvalues.Text = "Last report"; }));
                    gb_archvalues.Invoke(new MethodInvoker(delegate { gb_archvalues.Text = "Last error"; }));
                    this.Invoke(new MethodInvoker(delegate { gb_currvalues_turntable.Visible = true; }));

                    // Set the same way as in the ten-block layout, before any block is decoded.
                    CurrentReport.DateTimeReceive = DateTime.Now;
                    #region блок текущих данных
                    if (VDBs[0]._DIF._Length == wMBusModule.DataLengthAndCodingCode.i64bit)
                    {
                        // Uses the same 64-bit value formatting as the ten-block layout, but reads
                        // block 0.
                        lb_currvolumevalue_t.Invoke(new MethodInvoker(delegate { lb_currvolumevalue_t.Text = VDBs[0]._VIF.getValueAndMeasure(VDBs[0]._Data); }));
                    }
                    else if (VDBs[0]._DIF._Length == wMBusModule.DataLengthAndCodingCode.NoData)
                    {
                        lb_currvolumevalue_t.Invoke(new MethodInvoker(delegate { lb_currvolumevalue_t.Text = "No data"; }));
                    }
                    // The turntable value goes into the same Q_W field that the ten-block layout
                    // fills from block 1.
                    CurrentReport.CurrentData.Q_W = lb_currvolumevalue_t.Text;

                    if (VDBs[1]._DIF._Length == wMBusModule.DataLengthAndCodingCode.i32bit)
                    {
                        TimeSpan TS = new TimeSpan(0, 0, (int)BitConverter.ToUInt32(VDBs[1]._Data, 0));
                        // The seconds counter is formatted as total hours:mm:ss, as in the
                        // ten-block layout.
                        lb_currontimevalue_t.Invoke(new MethodInvoker(delegate { lb_currontimevalue_t.Text = ((long)TS.TotalHours).ToString() + ":" + TS.ToString("mm\\:ss"); }));
                    }
                    else if (VDBs[1]._DIF._Length == wMBusModule.DataLengthAndCodingCode.NoData)
                    {
                        lb_currontimevalue_t.Invoke(new MethodInvoker(delegate { lb_currontimevalue_t.Text = "No data"; }));
                    }
                    CurrentReport.CurrentData.WorkTime = lb_currontimevalue_t.Text;

                    if (VDBs[2]._DIF._Length == wMBusModule.DataLengthAndCodingCode.i32bit)
                    {
                        TimeSpan TS = new TimeSpan(0, 0, (int)BitConverter.ToUInt32(VDBs[2]._Data, 0));
                        lb_currworktimevalue_t.Invoke(new MethodInvoker(delegate { lb_currworktimevalue_t.Text = ((long)TS.TotalHours).ToString() + ":" + TS.ToString("mm\\:ss"); }));
                    }
                    else if (VDBs[2]._DIF._Length == wMBusModule.DataLengthAndCodingCode.NoData)
                    {
                        lb_currworktimevalue_t.Invoke(new MethodInvoker(delegate { lb_currworktimevalue_t.Text = "No data"; }));
                    }
                    // As with the other counters, the report gets the label text, which is "No
                    // data" or an older value when the block did not decode.
                    CurrentReport.CurrentData.WorkTimeWOError = lb_currworktimevalue_t.Text;
                    #region блок флагов
                    if (VDBs[3]._DIF._Length == wMBusModule.DataLengthAndCodingCode.i16bit && VDBs[3]._VIF._UnitAndMultiplier == wMBusModule.PrimaryVIFCode.SecondExtensionOfVIFCodes && VDBs[3]._VIFEs.Length > 0)
                    {
                        if (VDBs[3]._VIFEs[0]._UnitAndMultiplier == 23)
                        {
                            // The whole 16-bit word is cast to NS, but only one bit of it is
                            // shown.
                            VzljotwMBusDevices.NS NSFlags = (VzljotwMBusDevices.NS)BitConverter.ToUInt16(VDBs[3]._Data, 0);
                            // The single panel shows whether ERROR_TDC is set: Green if present,
                            // Red if not. Other bits of the flag word are not displayed.
                            pnl_c_1_t.Invoke(new MethodInvoker(delegate { if (NSFlags.HasFlag(VzljotwMBusDevices.NS.ERROR_TDC)) { pnl_c_1_t.BackColor = Color.Green; } else { pnl_c_1_t.BackColor = Color.Red; } }));
                        }
                    }
                    else if (VDBs[3]._DIF._Length == wMBusModule.DataLengthAndCodingCode.NoData)
                    {
                        // A NoData flag block greys the single panel, which then stores NS1 as
                        // false.
                        pnl_c_1_t.Invoke(new MethodInvoker(delegate { pnl_c_1_t.BackColor = Color.Gray; }));
                    }
                    // Only NS1 is written for this layout; NS2 to NS11 keep the values
                    // CurrentReport already held.
                    CurrentReport.CurrentData.NS1 = (pnl_c_1_t.BackColor == Color.Green);
                    #endregion
                    #endregion
                    #region запись данных в таблицу
                    // Adds the row for a 4-block answer with the same toListViewItem as the
                    // ten-block layout, so its columns come from whatever fields CurrentReport
                    // holds at this point.
                    lv_find_meter.Invoke(new MethodInvoker(delegate { lv_find_meter.Items.Add(CurrentReport.toListViewItem()); }));
                    #endregion
                }
                #endregion
                #endregion
            }
            #endregion
        }
    }
}
