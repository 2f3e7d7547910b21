/*
 * Connects the form's buttons to commands of the wMBus module, and turns the module's answers into
 * log lines, labels, list entries and report fields. Click handlers run on the UI thread and write
 * to tb_answer directly. The answer handlers route their control updates through Invoke, so they
 * can be called from a thread other than the UI thread. A typical chain starts in
 * TelegramAvailableAnswer: a telegram announcement there requests a telegram read and a meter
 * address lookup. The address answer then fills CurrentReport, saves it, and adds or refreshes the
 * meter in lv_find_meter. CurrentReport and the NeedAddMeter flag are shared between these
 * handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Project_WMBus;

namespace Project_PELVOMEX_monitor
{
    public partial class MainForm : Form
    {
        // **************************************************
        // Начало секции обработки ответов проектной платы
        // **************************************************
        void GetAddressOfMeterDeviceAnswer(wMBusModule.Confirmation_LocalDataStruct Data, wMBusModule.IdentificatorStruct IdentStruct)
        {
            // Answers come in two forms. A Confirmation carries only a status code and its text,
            // and LOCAL_DATA carries a payload. An answer of any other type is ignored by this
            // handler.
            if (Data._AskType == wMBusModule.Command.Confirmation)
            {
                tb_answer.Invoke((MethodInvoker)delegate()
                {
                    tb_answer.AppendText("Ответ на [Прочитать идентификатор измерителя по ID]: [" + Data._ConfirmCodeStr + "]" + Environment.NewLine);
                });
            }
            else if (Data._AskType == wMBusModule.Command.LOCAL_DATA)
            {
                tb_answer.Invoke((MethodInvoker)delegate()
                {
                    tb_answer.AppendText("Ответ на [Прочитать идентификатор измерителя по ID]: [" + BitConverter.ToString(Data._Data) + "]" + Environment.NewLine);
                });
                // For identifiers accepted by IsNewManufIdent, the label shows _IdentNumber in
                // hex. Otherwise it shows four bytes of _Identificator, starting at offset 2, as a
                // decimal number.
                lb_identificator_meter_value.Invoke((MethodInvoker)delegate()
                {
                    lb_identificator_meter_value.Text = VzljotwMBusDevices.IsNewManufIdent(IdentStruct._Identificator)?Utils.ConvertByteArrayToHexString(IdentStruct._IdentNumber):Utils.BytesToUInt32(IdentStruct._Identificator, 2).ToString();
                });

                // Запишем тип прибора
                CurrentReport.DeviceType = IdentStruct._Type;
                CurrentReport.Version = IdentStruct._Version;
                // Invoke waits until the UI thread has run the delegate, so the label already
                // holds the new identifier text when it is read here.
                CurrentReport.Ident = lb_identificator_meter_value.Text;
                // The same hex string of the whole identifier becomes the list item's Name below,
                // so the report and the list share one key.
                CurrentReport.FullIdent = Utils.ConvertByteArrayToHexString(IdentStruct._Identificator);
                // The report is saved before the device name is looked up below. The saved record
                // holds the time, the full identifier and the raw data, not the DeviceName.
                SaveDataToXML(CurrentReport);

                this.Invoke((MethodInvoker)delegate()
                {
                    // The extra current and archive group boxes are shown only for Heat devices
                    // and hidden for every other type.
                    gb_curr_ns_add.Visible = (IdentStruct._Type == wMBusModule.DeviceTypeCode.Heat);
                });
                this.Invoke((MethodInvoker)delegate()
                {
                    gb_arch_ns_add.Visible = (IdentStruct._Type == wMBusModule.DeviceTypeCode.Heat);
                });
                // The first column repeats the identifier format used for the label above.
                ListViewItem lv_item = new ListViewItem(
                    VzljotwMBusDevices.IsNewManufIdent(IdentStruct._Identificator) ? 
                    Utils.ConvertByteArrayToHexString(IdentStruct._IdentNumber) : 
                    Utils.BytesToUInt32(IdentStruct._Identificator, 2).ToString());
                // Name is the key for Items.Find below. RemoveMeterDeviceAnswer later turns it
                // back into bytes to add the meter.
                lv_item.Name = Utils.ConvertByteArrayToHexString(IdentStruct._Identificator);

                // A device entry matches when three values agree: the manufacturer ID read as 16
                // bits from offset 0, the type and the version. Item4 then supplies the display
                // name. First repeats the same predicate, so it runs only after Any has found a
                // match.
                if (VzljotwMBusDevices.devices.Any(
                    Tuple => Tuple.Item1 == Utils.BytesToUInt16(IdentStruct._ManufacturerID, 0) &&
                    Tuple.Item2 == IdentStruct._Type && Tuple.Item3 == IdentStruct._Version))
                {
                    CurrentReport.DeviceName = VzljotwMBusDevices.devices.First(
                        Tuple => Tuple.Item1 == Utils.BytesToUInt16(IdentStruct._ManufacturerID, 0) &&
                        Tuple.Item2 == IdentStruct._Type && Tuple.Item3 == IdentStruct._Version).Item4;
                }
                else
                {
                    // With no table match, the name falls back to the translated text of the
                    // device type.
                    CurrentReport.DeviceName = IdentStruct._Type.ToStringXTranslate();
                }
                // Column layout: 0 is the identifier, 1 the name, 2 the connection status, and 3
                // the last-seen time, which starts empty and is filled in the delegate below.
                lv_item.SubItems.Add(CurrentReport.DeviceName);
                lv_item.SubItems.Add("подключен");
                lv_item.SubItems.Add("");

                lv_find_meter.Invoke((MethodInvoker)delegate()
                {
                    ListViewItem[] Items = lv_find_meter.Items.Find(lv_item.Name, false);
                    // A meter already in the list is not added a second time. Each existing entry
                    // with the same key instead gets the current time in its Tag and in column 3.
                    if (Items.Length < 1)
                    {
                        lv_find_meter.Items.Add(lv_item);
                    }
                    else
                    {
                        foreach (var item in Items)
                        {
                            item.Tag = DateTime.Now;
                            item.SubItems[3].Text = ((DateTime)item.Tag).ToString();
                        }
                    }
                    // When lv_item was just added, this fills its time column. When an entry
                    // already existed, lv_item is not in the list, and these values are set only
                    // on the unused object.
                    lv_item.Tag = DateTime.Now;
                    lv_item.SubItems[3].Text = ((DateTime)lv_item.Tag).ToString();
                });
                // Heat meters report accumulated heat, other devices report accumulated volume, so
                // both the current and the archive captions switch on the type.
                if (IdentStruct._Type == wMBusModule.DeviceTypeCode.Heat)
                {
                    lb_currvolumeheat.Invoke((MethodInvoker)delegate()
                    {
                        lb_currvolumeheat.Text = "Накопленное тепло:";
                    });
                    lb_archvolumeheat.Invoke((MethodInvoker)delegate()
                    {
                        lb_archvolumeheat.Text = "Накопленное тепло:";
                    });
                }
                else
                {
                    lb_currvolumeheat.Invoke((MethodInvoker)delegate()
                    {
                        lb_currvolumeheat.Text = "Накопленный объем:";
                    });
                    lb_archvolumeheat.Invoke((MethodInvoker)delegate()
                    {
                        lb_archvolumeheat.Text = "Накопленный объем:";
                    });
                }
            }
        }
        // **************************************************
        private void Bt_get_spec_keyClick(object sender, EventArgs e)
        {
            tb_answer.AppendText("Отправляем команду [Прочитать ключ шифрования измерителя по ID]: [" + tb_ID_meterdevice.Text + "]. ");
            // A null wMBusMod means there is no open connection, and nothing is sent. The
            // command's result only says whether it was sent, while the device's reply is logged
            // later by an answer handler.
            if (wMBusMod != null)
            {
                // The ID text box is parsed as a hex string into the byte array of the meter ID.
                if (wMBusMod.Cmd_GetMeterSpecificEncryptionKey(Utils.ConvertHexStringToByteArray(tb_ID_meterdevice.Text)))
                {
                    tb_answer.AppendText("Команда отправлена." + Environment.NewLine);
                }
                else
                {
                    tb_answer.AppendText("Ошибка! Команда не отправлена." + Environment.NewLine);
                }
            }
            else
            {
                tb_answer.AppendText("Ошибка! Нет подключения!" + Environment.NewLine);
            }
        }
        /// <summary>
        /// A Confirmation logs its status text. LOCAL_DATA logs the raw key bytes, which
        /// BitConverter.ToString shows dash-separated, so {0x01, 0xAB} becomes "01-AB".
        /// </summary>
        void GetMeterSpecificEncryptionKeyAnswer(wMBusModule.Confirmation_LocalDataStruct Data)
        {
            if (Data._AskType == wMBusModule.Command.Confirmation)
            {
                tb_answer.Invoke((MethodInvoker)delegate()
                {
                    tb_answer.AppendText("Ответ на [Прочитать ключ шифрования измерителя по ID]: [" + Data._ConfirmCodeStr + "]" + Environment.NewLine);
                });
            }
            else if (Data._AskType == wMBusModule.Command.LOCAL_DATA)
            {
                tb_answer.Invoke((MethodInvoker)delegate()
                {
                    tb_answer.AppendText("Ответ на [Прочитать ключ шифрования измерителя по ID]: [" + BitConverter.ToString(Data._Data) + "]" + Environment.NewLine);
                });
            }
        }

        private void Bt_set_spec_keyClick(object sender, EventArgs e)
        {
            // Both the meter ID and the encryption key are read from their text boxes as hex
            // strings.
            tb_answer.AppendText("Отправляем команду [Записать ключ шифрования измерителя по ID]: [" + tb_ID_meterdevice.Text + "] [" + tb_enc_key.Text + "]. ");
            if (wMBusMod != null)
            {
                if (wMBusMod.Cmd_SetMeterSpecificEncryptionKey(
                    Utils.ConvertHexStringToByteArray(tb_ID_meterdevice.Text), Utils.ConvertHexStringToByteArray(tb_enc_key.Text)))
                {
                    tb_answer.AppendText("Команда отправлена." + Environment.NewLine);
                }
                else
                {
                    tb_answer.AppendText("Ошибка! Команда не отправлена." + Environment.NewLine);
                }
            }
            else
            {
                tb_answer.AppendText("Ошибка! Нет подключения!" + Environment.NewLine);
            }
        }
        /// <summary>
        /// Only the confirmation text is logged here, whatever the answer type is.
        /// </summary>
        void SetMeterSpecificEncryptionKeyAnswer(wMBusModule.Confirmation_LocalDataStruct Data)
        {
            tb_answer.Invoke((MethodInvoker)delegate()
            {
                tb_answer.AppendText("Ответ на [Записать ключ шифрования измерителя по ID]: [" + Data._ConfirmCodeStr + "]" + Environment.NewLine);
            });
        }
        private void Bt_removemeterdeviceClick(object sender, EventArgs e)
        {
            // A successful removal may be followed by adding the focused meter, if NeedAddMeter is
            // set (see RemoveMeterDeviceAnswer).
            tb_answer.AppendText("Отправляем команду [Удалить измеритель по ID]: [" + tb_ID_meterdevice.Text + "]. ");
            if (wMBusMod != null)
            {
                if (wMBusMod.Cmd_RemoveMeterDevice(Utils.ConvertHexStringToByteArray(tb_ID_meterdevice.Text)))
                {
                    tb_answer.AppendText("Команда отправлена." + Environment.NewLine);
                }
                else
                {
                    tb_answer.AppendText("Ошибка! Команда не отправлена." + Environment.NewLine);
                }
            }
            else
            {
                tb_answer.AppendText("Ошибка! Нет подключения!" + Environment.NewLine);
            }
        }
        private void RemoveMeterDeviceAnswer(wMBusModule.Confirmation_LocalDataStruct Data)
        {
            tb_answer.Invoke((MethodInvoker)delegate()
            {
                tb_answer.AppendText("Ответ на [Удалить измеритель по ID]: [" + Data._ConfirmCodeStr + "]" + Environment.NewLine);
            });
            // Adding a meter waits for the removal to be confirmed with OK, so the add command
            // always follows a successful removal. This step needs a focused item in
            // lv_find_meter.
            if (NeedAddMeter && Data._ConfirmCode == (int)wMBusModule.ConfirmationCode.OK)
            {
                // Если идет процесс отправки/подключения, то подключение начинается
                // после того как измеритель будет отключен.
                lv_find_meter.Invoke((MethodInvoker)delegate()
                {
                    // The focused item's Name holds the hex of the full identifier, set when the
                    // meter was listed. The key comes from tb_enc_key, and the third argument is
                    // passed as null.
                    if (wMBusMod.Cmd_AddMeterDevice(
                        Utils.ConvertHexStringToByteArray(lv_find_meter.FocusedItem.Name),
                        Utils.ConvertHexStringToByteArray(tb_enc_key.Text), null))
                    {
                        foreach (ListViewItem item in lv_find_meter.Items)
                        {
                            // The status column of every entry is cleared, so after a successful
                            // add only the focused meter shows "подключен".
                            item.SubItems[2].Text = "";
                            lb_identificator_meter_value.Invoke((MethodInvoker)delegate()
                            {
                                lb_identificator_meter_value.Text += " ";
                            });
                        }
                        // Меняем статус на "подключен"
                        lv_find_meter.FocusedItem.SubItems[2].Text = "подключен";
                    }
                });
            }
            // The flag is cleared whether the removal or the add succeeded or not. Another add
            // after removal needs NeedAddMeter to be set again.
            NeedAddMeter = false;
        }
        // **************************************************
        // Конец секции обработки ответов проектной платы
        // **************************************************

        private void Bt_getcountdevicesClick(object sender, EventArgs e)
        {
            tb_answer.AppendText("Отправляем команду [Прочитать количество измерителей в памяти]. ");
            if (wMBusMod != null)
            {
                // A meter count request has no arguments. The reply arrives as a confirmation or
                // as raw data.
                if (wMBusMod.Cmd_GetNumberOfConnectedDevices())
                {
                    tb_answer.AppendText("Команда отправлена." + Environment.NewLine);
                }
                else
                {
                    tb_answer.AppendText("Ошибка! Команда не отправлена." + Environment.NewLine);
                }
            }
            else
            {
                tb_answer.AppendText("Ошибка! Нет подключения!" + Environment.NewLine);
            }
        }
        private void GetNumberOfConnectedDevicesAnswer(wMBusModule.Confirmation_LocalDataStruct Data)
        {
            if (Data._AskType == wMBusModule.Command.Confirmation)
            {
                tb_answer.Invoke((MethodInvoker)delegate()
                {
                    tb_answer.AppendText("Ответ на [Прочитать количество измерителей в памяти]: [" + Data._ConfirmCodeStr + "]" + Environment.NewLine);
                });
            }
            else if (Data._AskType == wMBusModule.Command.LOCAL_DATA)
            {
                // The count is not decoded. The payload bytes are logged as dash-separated hex.
                tb_answer.Invoke((MethodInvoker)delegate()
                {
                    tb_answer.AppendText("Ответ на [Прочитать количество измерителей в памяти]: [" + BitConverter.ToString(Data._Data) + "]" + Environment.NewLine);
                });
            }
        }

        /// <summary>
        /// Answers no specific handler took are logged with the same two-way split between
        /// Confirmation and LOCAL_DATA.
        /// </summary>
        private void OtherAnswer(wMBusModule.Confirmation_LocalDataStruct Data)
        {
            if (Data._AskType == wMBusModule.Command.Confirmation)
            {
                tb_answer.Invoke((MethodInvoker)delegate()
                {
                    tb_answer.AppendText("Ответ на нераспознанную команду: [" + Data._ConfirmCodeStr + "]" + Environment.NewLine);
                });
            }
            else if (Data._AskType == wMBusModule.Command.LOCAL_DATA)
            {
                tb_answer.Invoke((MethodInvoker)delegate()
                {
                    tb_answer.AppendText("Ответ на нераспознанную команду: [" + BitConverter.ToString(Data._Data) + "]" + Environment.NewLine);
                });
            }
        }

        private void TelegramAvailableAnswer(wMBusModule.Confirmation_LocalDataStruct Data, wMBusModule.TelegramStruct TelegramStruct)
        {
            // When the log reaches MaxLength, its oldest tenth is removed so that appending can go
            // on. For example, MaxLength 32767 removes the first 3276 characters.
            tb_answer.Invoke((MethodInvoker)delegate()
            {
                // Удаляем часть текста, если поле переполняется
                if (tb_answer.Text.Length >= tb_answer.MaxLength)
                {
                    // Удалим часть текста
                    tb_answer.Text = tb_answer.Text.Remove(0, tb_answer.MaxLength / 10);
                }
                    
                tb_answer.AppendText(Environment.NewLine);

                // The status and the request ID are always printed. The detailed fields appear
                // only when _ExistMoreInfo is set.
                tb_answer.AppendText("Доступна телеграмма со статусом: [" + TelegramStruct._StatusTelegramStr + "]" + Environment.NewLine);
                tb_answer.AppendText("Значения полей:" + Environment.NewLine);
                tb_answer.AppendText("Request ID: [" + TelegramStruct._Req_TlgStr + "]" + Environment.NewLine);
                if (TelegramStruct._ExistMoreInfo)
                {
                    // Numeric fields are printed both with the "X" format and in decimal, so a
                    // telegram ID of 26 shows as hex[ 1A ] dec[ 26 ].
                    tb_answer.AppendText("Telegram ID: hex[ " + TelegramStruct._TlgID.ToString("X") + " ] dec[ " + TelegramStruct._TlgID + " ]" + Environment.NewLine);
                    tb_answer.AppendText("Meter ID: hex[ " + TelegramStruct._Meter_ID.ToString("X") + " ] dec[ " + TelegramStruct._Meter_ID + " ]" + Environment.NewLine);
                    tb_answer.AppendText("Control info: hex[ " + TelegramStruct._ControlInfo.ToString("X") + " ]" + Environment.NewLine);
                    tb_answer.AppendText("Length: hex[ " + TelegramStruct._Length.ToString("X") + " ] dec[ " + TelegramStruct._Length + " ]" + Environment.NewLine);
                    tb_answer.AppendText("Access number: hex[ " + TelegramStruct._AccessNumber.ToString("X") + " ] dec[ " + TelegramStruct._AccessNumber + " ]" + Environment.NewLine);
                    tb_answer.AppendText("Flags:" + Environment.NewLine);
                    tb_answer.AppendText("\t\tFlow control: [" + TelegramStruct._Flags._FlowControl + "]" + Environment.NewLine);
                    tb_answer.AppendText("\t\tAccess Demand: [" + TelegramStruct._Flags._AccessDemand + "]" + Environment.NewLine);
                    tb_answer.AppendText("\t\tSignature: [" + TelegramStruct._Flags._SignatureStr + "]" + Environment.NewLine);
                    tb_answer.AppendText("\t\tBidirectional: [" + TelegramStruct._Flags._Bidirectional + "]" + Environment.NewLine);
                    tb_answer.AppendText("\t\tAlways On: [" + TelegramStruct._Flags._AlwaysOn + "]" + Environment.NewLine);
                    tb_answer.AppendText("\t\tHope counter: [" + TelegramStruct._Flags._HopeCounter + "]" + Environment.NewLine);
                    tb_answer.AppendText("Meter status:" + Environment.NewLine);
                    tb_answer.AppendText("\t\tAPL_STATUS_BUSY: [" + TelegramStruct._StatusMeter._APL_STATUS_BUSY + "]" + Environment.NewLine);
                    tb_answer.AppendText("\t\tAPL_STATUS_INACTIVE: [" + TelegramStruct._StatusMeter._APL_STATUS_INACTIVE + "]" + Environment.NewLine);
                        tb_answer.AppendText("\t\tAPL_STATUS_INSTALL: [" + TelegramStruct._StatusMeter._APL_STATUS_INSTALL + "]" + Environment.NewLine);
                    tb_answer.AppendText("\t\tAPL_STATUS_CONNECTED: [" + TelegramStruct._StatusMeter._APL_STATUS_CONNECTED + "]" + Environment.NewLine);
                    tb_answer.AppendText("Quality: hex[ " + TelegramStruct._Quality.ToString("X") + " ] dec[ " + TelegramStruct._Quality + " ]" + Environment.NewLine);

                    // A read of the telegram is requested only when it was received completely.
                    // Because this check sits inside the _ExistMoreInfo block, a telegram without
                    // details is never read from here.
                    if (TelegramStruct._StatusTelegram == wMBusModule.StatusReceivedTelegramCode.SuccessfullyReceived)
                    {
                        // Если телеграмма полностью принята, то считываем ее
                        tb_answer.AppendText("Отправляем команду [Чтение телеграммы c номером]: [" + TelegramStruct._TlgID + "]. ");

                        // The telegram is addressed by the same _TlgID that was just printed.
                        if (wMBusMod.Cmd_ReadTheWholeTelegramAndDestroyItAfterwards(TelegramStruct._TlgID))
                        {
                            tb_answer.AppendText("Команда отправлена." + Environment.NewLine);
                        }//if (Cmd_ReadTheWholeTelegramAndDestroyItAfterwards(TelegramStruct._TlgID))
                        else
                        {
                            tb_answer.AppendText("Ошибка! Команда не отправлена." + Environment.NewLine);
                        }
                    }//if (TelegramStruct._StatusTelegram == StatusReceivedTelegramCode.SuccessfullyReceived)

                }//if (TelegramStruct._ExistMoreInfo)
            });

            // This runs after the logging delegate has returned, since Invoke is synchronous. It
            // is skipped when there is no module connection.
            if (TelegramStruct._StatusTelegram == wMBusModule.StatusReceivedTelegramCode.SuccessfullyReceived && wMBusMod != null)
            {
                // Отправляем запрос на получение адреса измерителя
                wMBusMod.Cmd_GetAddressOfMeterDevice(TelegramStruct._Meter_ID_HEX);
                
                lb_signal_q_value.Invoke((MethodInvoker)delegate()
                {
                    // Quality is shown negated as dBm, so a quality of 75 becomes "-75 dBm". The
                    // same negated value is stored in CurrentReport.SignalLevel.
                    lb_signal_q_value.Text = (TelegramStruct._Quality * -1) + " dBm";
                });
                // Обновляем данные для записи в отчет - сигнал
                CurrentReport.SignalLevel = (TelegramStruct._Quality * -1).ToString();
            }
            
            // A buffer overflow status runs the same handler as the clean-telegrams button, called
            // on the UI thread through Invoke.
            if (TelegramStruct._StatusTelegram == wMBusModule.StatusReceivedTelegramCode.BufferOverflow)
            {
                bt_clean_telegrams.Invoke((MethodInvoker)delegate()
                {
                    Bt_clean_telegramsClick(this, EventArgs.Empty);
                });
            }
        }
    }
}
