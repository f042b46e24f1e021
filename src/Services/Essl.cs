/*
 * Talks to attendance devices through the zkemkeeper CZKEM object, using machine number 1 wherever
 * a device call needs one. Every method that reaches a device builds its own CZKEM, connects by
 * the machine's IpAddress and Port, and disconnects before returning, so no connection is shared
 * between calls. GetPeople and GetPunches first ask GetMachineType, which makes a separate
 * connection, and then hand off to a TFT or BNW reader. The TFT calls return enroll numbers as
 * strings that must be parsed, while the BNW calls return ints. Readers disable the device while
 * reading and enable it again when the read completes.
 */
using System;
using System.Collections.Generic;
using AttendProLite;
using System.Linq;
using zkemkeeper;
using AttendProLite.Managers;
using AttendProLite.Models;

namespace AttendProLite.Services{
    class Essl
    {

        public bool IsConnected(Machine machine)
        {
            bool isConnected = false;
            // Pinging first means an unreachable address returns false without trying the device
            // connection. A reachable host still counts only if Connect_Net succeeds.
            bool isPinging = this.IsPinging(machine);
            if (isPinging)
            {
                CZKEM czkem = new CZKEMClass();
                isConnected = czkem.Connect_Net(machine.IpAddress, machine.Port);
                czkem.Disconnect();
            }
            return isConnected;
        }

        public bool IsPinging(Machine machine)
        {
            bool isPinging = false;
            // Any exception, such as one from a null or malformed IpAddress, is turned into false,
            // as is any reply status other than Success.
            try
            {
                using System.Net.NetworkInformation.Ping ping = new System.Net.NetworkInformation.Ping();
                System.Net.NetworkInformation.PingReply result = ping.Send(machine.IpAddress);
                if (result.Status == System.Net.NetworkInformation.IPStatus.Success)
                {
                    isPinging = true;
                }
            }
            catch (Exception)
            {
                isPinging = false;
            }
            return isPinging;
        }

        public List<Person> GetPeople(Machine machine)
        {
            List<Person> people = new List<Person>();
            string machineType = this.GetMachineType(machine);
            // GetMachineType only ever returns "TFT" or "BNW", so exactly one reader runs; the
            // empty list is just the starting value.
            if (machineType == "TFT")
            {
                people = this.GetTFTPeople(machine);
            }
            else if (machineType == "BNW")
            {
                people = this.GetBNWPeople(machine);
            }
            return people;
        }

        public List<Person> GetTFTPeople(Machine machine)
        {
            List<Person> people = new List<Person>();
            CZKEM czkem = new CZKEMClass();
            List<string> invalidIds = new List<string>();
            int iDwMachineNumber = 1;
            
            czkem.Connect_Net(machine.IpAddress, machine.Port);
            // The device is disabled and ReadAllUserID is called before the loop, which pulls
            // users one at a time until SSR_GetAllUserInfo returns false.
            czkem.EnableDevice(iDwMachineNumber, false);
            czkem.ReadAllUserID(iDwMachineNumber);

            string sdwEnrollNumber;
            string sName;
            string sPassword;
            int iPrivilege;
            bool bEnabled;

            while (czkem.SSR_GetAllUserInfo(iDwMachineNumber, out sdwEnrollNumber, out sName,
                        out sPassword, out iPrivilege, out bEnabled))
            {
                try
                {
                    Person person = new Person();
                    // Enroll numbers arrive as strings. One that is not a whole number in int
                    // range, such as "A7" or "9999999999", is skipped and kept for the message
                    // instead of stopping the read.
                    person.BiometricId = int.Parse(sdwEnrollNumber);
                    people.Add(person);
                }
                catch (Exception)
                {
                    invalidIds.Add(sdwEnrollNumber);
                    continue;
                }
            }
            czkem.EnableDevice(iDwMachineNumber, true);
            czkem.Disconnect();
            if (invalidIds.Any())
            {
                // Shown after the device is enabled and disconnected, with repeats removed; for
                // example, "A7", "A7", "B2" is listed as "A7, B2".
                System.Windows.Forms.MessageBox.Show("Invalid Biomertic Ids \n" + string.Join(", ", invalidIds.Distinct()));
            }
            return people;
        }

        public List<Person> GetBNWPeople(Machine machine)
        {
            List<Person> people = new List<Person>();
            CZKEM czkem = new CZKEMClass();
            int iDwMachineNumber = 1;
            // These are passed by ref, and C# requires ref arguments to be assigned first; the
            // loop overwrites them with each user's values.
            int dwEnrollNumber1 = 0;
            string sName = "";
            string sPassword = "";
            int iPrivilege = 0;
            
            bool bEnabled = false;

            czkem.Connect_Net(machine.IpAddress, machine.Port);
            czkem.EnableDevice(iDwMachineNumber, false);
            czkem.ReadAllUserID(iDwMachineNumber);

            while (czkem.GetAllUserInfo(iDwMachineNumber, ref dwEnrollNumber1, ref sName,
                        ref sPassword, ref iPrivilege, ref bEnabled))
            {
                Person person = new Person();
                // The BNW call gives the enroll number as an int, so no parse or invalid-ID list
                // is needed here.
                person.BiometricId = dwEnrollNumber1;
                people.Add(person);
            }
            czkem.EnableDevice(iDwMachineNumber, true);
            czkem.Disconnect();
            return people;
        }

        public List<Punch> GetPunches(Machine machine)
        {
            List<Punch> punches = new List<Punch>();
            string machineType = this.GetMachineType(machine);
            if (machineType == "TFT")
            {
                punches = this.GetTFTPunches(machine);
            }
            else if (machineType == "BNW")
            {
                punches = this.GetBNWPunches(machine);
            }
            return punches;
        }

        public List<Punch> GetTFTPunches(Machine machine)
        {
            List<Punch> punches = new List<Punch>();
            CZKEM czkem = new CZKEMClass();
            List<string> invalidIds = new List<string>();
            int iDWMachineNumber = 1;

            string dwEnrollNumber;
            int dwVerifyMode;
            int dwInOutMode;
            int iYear;
            int iMonth;
            int iDay;
            int iHour;
            int iMinute;
            int iSecond;
            int dwWorkCode = 1;
            czkem.Connect_Net(machine.IpAddress, machine.Port);
            czkem.EnableDevice(iDWMachineNumber, false);
            czkem.ReadGeneralLogData(iDWMachineNumber);

            while (czkem.SSR_GetGeneralLogData(iDWMachineNumber, out dwEnrollNumber, out dwVerifyMode,
                            out dwInOutMode, out iYear, out iMonth, out iDay, out iHour, out iMinute, out iSecond, ref dwWorkCode))
            {
                try
                {
                    Punch punch = new Punch();
                    // Both the parse and the DateTime constructor sit inside the try. A record
                    // with a good ID but an impossible date, say enroll "105" with month 13, is
                    // also skipped, and "105" appears in the invalid-ID message.
                    punch.BiometricId = int.Parse(dwEnrollNumber);
                    // The device clock fields are stamped as local time, with no conversion.
                    punch.PunchedAt = new DateTime(iYear, iMonth, iDay, iHour, iMinute, iSecond, DateTimeKind.Local);
                    punches.Add(punch);
                }
                catch (Exception)
                {
                    invalidIds.Add(dwEnrollNumber);
                    continue;
                }
            }
            czkem.EnableDevice(iDWMachineNumber, true);
            czkem.Disconnect();
            if (invalidIds.Any())
            {
                System.Windows.Forms.MessageBox.Show("Invalid Biometric Ids \n" + string.Join(", ", invalidIds.Distinct()));
            }
            return punches;
        }

        /// <summary>
        /// Unlike the TFT path, nothing here catches an invalid timestamp. One bad record throws
        /// out of the method, after the device is enabled again.
        /// </summary>
        public List<Punch> GetBNWPunches(Machine machine)
        {
            List<Punch> punches = new List<Punch>();
            CZKEM czkem = new CZKEMClass();
            int iDWMachineNumber = 1;

            // Initialized because C# requires ref arguments to be assigned; each successful
            // GetGeneralExtLogData call overwrites them.
            int dwEnrollNumber = 0;
            int dwVerifyMode = 0;
            int dwInOutMode = 0;
            int iYear = 0;
            int iMonth = 0;
            int iDay = 0;
            int iHour = 0;
            int iMinute = 0;
            int iSecond = 0;

            int dwWorkCode = 0;
            int dwReserved = 0;

            czkem.Connect_Net(machine.IpAddress, machine.Port);
            czkem.EnableDevice(iDWMachineNumber, false);
            czkem.ReadGeneralLogData(iDWMachineNumber);
            try
            {
                while (czkem.GetGeneralExtLogData(iDWMachineNumber, ref dwEnrollNumber, ref dwVerifyMode,
                                ref dwInOutMode, ref iYear, ref iMonth, ref iDay, ref iHour, ref iMinute,
                                ref iSecond, ref dwWorkCode, ref dwReserved))
                {
                    Punch punch = new Punch();
                    punch.BiometricId = dwEnrollNumber;
                    punch.PunchedAt = new DateTime(iYear, iMonth, iDay, iHour, iMinute, iSecond, DateTimeKind.Local);
                    punches.Add(punch);
                }
            }
            finally
            {
                czkem.EnableDevice(iDWMachineNumber, true);
                czkem.Disconnect();
            }
            return punches;
        }

        public bool ClearPunches(Machine machine)
        {
            bool isCleared = false;
            CZKEM czkem = new CZKEMClass();
            int iDWMachineNumber = 1;
            MachineManager machineManager = new MachineManager();
            czkem.Connect_Net(machine.IpAddress, machine.Port);
            czkem.EnableDevice(iDWMachineNumber, false);
            // Only a successful ClearGLog leads to RefreshData and to recording the clear through
            // UpdatePunchesClearedAt. On failure nothing is recorded and false is returned, but
            // the device is still enabled and disconnected.
            isCleared = czkem.ClearGLog(iDWMachineNumber);
            if (isCleared)
            {
                czkem.RefreshData(iDWMachineNumber);
                machineManager.UpdatePunchesClearedAt(machine);
            }
            czkem.EnableDevice(iDWMachineNumber, true);
            czkem.Disconnect();
            return isCleared;
        }

        public int GetPunchCount()
        {
            int count = 0;
            return count;
        }

        public string GetMachineType(Machine machine)
        {
            string machineType = "";
            int iDWMachineNumber = 1;
            CZKEM czkem = new CZKEMClass();
            czkem.Connect_Net(machine.IpAddress, machine.Port);
            // Any result other than true from IsTFTMachine, whatever its cause, is labelled "BNW",
            // so the method never returns another value.
            if (czkem.IsTFTMachine(iDWMachineNumber))
            {
                machineType = "TFT";
            }
            else
            {
                machineType = "BNW";
            }
            czkem.Disconnect();
            return machineType;
        }
    }
}
