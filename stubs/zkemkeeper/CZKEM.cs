// Stand-in for the biometric terminals' SDK (the zkemkeeper COM interop assembly), which needs
// Windows and a real terminal. It keeps each terminal as one text file named "<address>_<port>.txt"
// in the folder that the environment variable ZKEM_TERMINALS names (default: "terminals" in the
// current folder). Each line of the file is one of:
//   type TFT                          the terminal's type, TFT or BNW
//   user <id>                         an enrolled id (a TFT id is a string)
//   punch <id> yyyy-MM-dd HH:mm:ss    one record of the punch log
//   disabled                          the terminal is disabled, from EnableDevice(false) until
//                                     EnableDevice(true)
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace zkemkeeper
{
    public interface CZKEM
    {
        bool Connect_Net(string IPAdd, int Portl);
        void Disconnect();
        bool EnableDevice(int dwMachineNumber, bool bFlag);
        bool ReadAllUserID(int dwMachineNumber);
        bool SSR_GetAllUserInfo(int dwMachineNumber, out string dwEnrollNumber, out string Name, out string Password, out int Privilege, out bool Enabled);
        bool GetAllUserInfo(int dwMachineNumber, ref int dwEnrollNumber, ref string Name, ref string Password, ref int Privilege, ref bool Enabled);
        bool ReadGeneralLogData(int dwMachineNumber);
        bool SSR_GetGeneralLogData(int dwMachineNumber, out string dwEnrollNumber, out int dwVerifyMode, out int dwInOutMode, out int dwYear, out int dwMonth, out int dwDay, out int dwHour, out int dwMinute, out int dwSecond, ref int dwWorkCode);
        bool GetGeneralExtLogData(int dwMachineNumber, ref int dwEnrollNumber, ref int dwVerifyMode, ref int dwInOutMode, ref int dwYear, ref int dwMonth, ref int dwDay, ref int dwHour, ref int dwMinute, ref int dwSecond, ref int dwWorkCode, ref int dwReserved);
        bool ClearGLog(int dwMachineNumber);
        bool RefreshData(int dwMachineNumber);
        bool IsTFTMachine(int dwMachineNumber);
    }

    public class CZKEMClass : CZKEM
    {
        private string file;
        private Queue<string> users = new Queue<string>();
        private Queue<string[]> log = new Queue<string[]>();

        private string[] Lines(string kind)
        {
            return File.ReadAllLines(file).Where(l => l.StartsWith(kind + " ")).Select(l => l.Substring(kind.Length + 1).Trim()).ToArray();
        }

        public bool Connect_Net(string IPAdd, int Portl)
        {
            string folder = Environment.GetEnvironmentVariable("ZKEM_TERMINALS") ?? "terminals";
            string path = Path.Combine(folder, IPAdd + "_" + Portl + ".txt");
            file = File.Exists(path) ? path : null;
            return file != null;
        }

        public void Disconnect()
        {
            file = null;
        }

        public bool EnableDevice(int dwMachineNumber, bool bFlag)
        {
            if (file == null) return false;
            File.WriteAllLines(file, File.ReadAllLines(file).Where(l => l != "disabled").Concat(bFlag ? new string[0] : new[] { "disabled" }));
            return true;
        }

        public bool ReadAllUserID(int dwMachineNumber)
        {
            if (file == null) return false;
            users = new Queue<string>(Lines("user"));
            return true;
        }

        public bool SSR_GetAllUserInfo(int dwMachineNumber, out string dwEnrollNumber, out string Name, out string Password, out int Privilege, out bool Enabled)
        {
            // This stub always gives an empty Name and Password and a Privilege of 0, unlike the
            // SDK, which returns the values stored for the enrolled user. Enabled here only says
            // whether an id was left in the queue.
            dwEnrollNumber = Name = Password = "";
            Privilege = 0;
            Enabled = users.Count > 0;
            if (users.Count == 0) return false;
            dwEnrollNumber = users.Dequeue();
            return true;
        }

        public bool GetAllUserInfo(int dwMachineNumber, ref int dwEnrollNumber, ref string Name, ref string Password, ref int Privilege, ref bool Enabled)
        {
            string id;
            if (!SSR_GetAllUserInfo(dwMachineNumber, out id, out Name, out Password, out Privilege, out Enabled)) return false;
            dwEnrollNumber = int.Parse(id);
            return true;
        }

        public bool ReadGeneralLogData(int dwMachineNumber)
        {
            if (file == null) return false;
            log = new Queue<string[]>(Lines("punch").Select(l => l.Split(new[] { ' ' }, 2)));
            return true;
        }

        public bool SSR_GetGeneralLogData(int dwMachineNumber, out string dwEnrollNumber, out int dwVerifyMode, out int dwInOutMode, out int dwYear, out int dwMonth, out int dwDay, out int dwHour, out int dwMinute, out int dwSecond, ref int dwWorkCode)
        {
            dwEnrollNumber = "";
            // In this stub dwVerifyMode and dwInOutMode stay 0 and dwWorkCode is left untouched,
            // whereas the SDK fills them from the log record.
            dwVerifyMode = dwInOutMode = dwYear = dwMonth = dwDay = dwHour = dwMinute = dwSecond = 0;
            if (log.Count == 0) return false;
            string[] record = log.Dequeue();
            dwEnrollNumber = record[0];
            DateTime at;
            // A timestamp that does not parse is handed out as zeros, as a terminal with a bad
            // clock record would.
            if (DateTime.TryParseExact(record.Length > 1 ? record[1] : "", "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out at))
            {
                dwYear = at.Year; dwMonth = at.Month; dwDay = at.Day;
                dwHour = at.Hour; dwMinute = at.Minute; dwSecond = at.Second;
            }
            return true;
        }

        public bool GetGeneralExtLogData(int dwMachineNumber, ref int dwEnrollNumber, ref int dwVerifyMode, ref int dwInOutMode, ref int dwYear, ref int dwMonth, ref int dwDay, ref int dwHour, ref int dwMinute, ref int dwSecond, ref int dwWorkCode, ref int dwReserved)
        {
            string id;
            if (!SSR_GetGeneralLogData(dwMachineNumber, out id, out dwVerifyMode, out dwInOutMode, out dwYear, out dwMonth, out dwDay, out dwHour, out dwMinute, out dwSecond, ref dwWorkCode)) return false;
            dwEnrollNumber = int.Parse(id);
            return true;
        }

        public bool ClearGLog(int dwMachineNumber)
        {
            if (file == null) return false;
            File.WriteAllLines(file, File.ReadAllLines(file).Where(l => !l.StartsWith("punch ")));
            return true;
        }

        public bool RefreshData(int dwMachineNumber)
        {
            // In this stub this only reports whether a terminal file is connected, while the SDK
            // asks the device to reload its data.
            return file != null;
        }

        public bool IsTFTMachine(int dwMachineNumber)
        {
            return file != null && Lines("type").FirstOrDefault() == "TFT";
        }
    }
}
