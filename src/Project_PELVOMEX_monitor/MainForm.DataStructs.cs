/*
 * Defines the records MainForm keeps for each reading. DataStruct holds one set of meter values as
 * display strings, plus eleven boolean flags. ReceiveDataStruct describes one received reading:
 * when it arrived, the sender's type, version, identifiers and signal level, and two DataStruct
 * sets, current and archive. It also turns itself into a list view row.
 */
using System;
using System.Windows.Forms;
using Project_WMBus;
using System.IO.Ports;


namespace Project_PELVOMEX_monitor
{
    public partial class MainForm : Form
    {
        #region ==================================================== Структуры данных ====================================================

        private struct DataStruct
        {
            public string DateTime;
            public string Q_W;
            public string WorkTime;                  // True WorkTime (With Errors)!
            public string WorkTimeWOError;           // WithOut Errors Worktime.
            public Boolean NS1, NS2, NS3, NS4, NS5, NS6, NS7, NS8, NS9, NS10, NS11;
            /// <summary>
            /// Calling this constructor, unlike default(DataStruct), leaves every string empty
            /// rather than null and every flag false.
            /// </summary>
            public DataStruct(int i)
            {
                DateTime = "";
                Q_W = "";
                WorkTime = "";
                WorkTimeWOError = "";
                NS1 = false;
                NS2 = false;
                NS3 = false;
                NS4 = false;
                NS5 = false;
                NS6 = false;
                NS7 = false;
                NS8 = false;
                NS9 = false;
                NS10 = false;
                NS11 = false;
            }
        };

        private struct ReceiveDataStruct
        {
            public DateTime DateTimeReceive;
            public wMBusModule.DeviceTypeCode DeviceType;
            public Byte Version;
            public String RAWdata;
            public String FullIdent;
            public String Ident;
            public String SignalLevel;
            public String DeviceName;

            public DataStruct CurrentData;
            public DataStruct ArchData;

            public ReceiveDataStruct(int i)
            {
                // The time is taken from the local clock when the struct is constructed, not from
                // anything inside the received data.
                DateTimeReceive = System.DateTime.Now;
                DeviceType = wMBusModule.DeviceTypeCode.Other;
                Version = 0;
                RAWdata = "";
                FullIdent = "";
                Ident = "";
                SignalLevel = "";
                DeviceName = "";

                // Both nested sets start with the same empty values until they are filled from a
                // reading.
                CurrentData = new DataStruct(1);
                ArchData = new DataStruct(1);
            }

            /// <summary>
            /// The row of lv_find_meter for this reading: serial number, type, status and time of
            /// reception, keyed by the full identifier, with the time of reception as its Tag.
            /// </summary>
            public ListViewItem toListViewItem()
            {
                ListViewItem lv_item = new ListViewItem(Ident);
                // Setting Name makes FullIdent the row's key, so ListView.Items.ContainsKey or the
                // string indexer can find this meter's existing row.
                lv_item.Name = FullIdent;
                lv_item.SubItems.Add(DeviceName);
                // Every row built here gets the same fixed status text.
                lv_item.SubItems.Add("подключен");
                lv_item.SubItems.Add(DateTimeReceive.ToString());
                // The Tag keeps the reception time as a DateTime, so it can be compared without
                // parsing the displayed subitem string.
                lv_item.Tag = DateTimeReceive;
                return lv_item;
            }
        }

        #endregion
    }
}
