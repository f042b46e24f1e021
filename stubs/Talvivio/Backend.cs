// Stand-in for the school's backend, Talvivio: a JSON web API that can't be reached here. A small
// HTTP server on 127.0.0.1 answering just what the program's Talvivio and InternetConnection call,
// on data seeded from data.json (users, branches, people by biometric id, the branch's daily
// timetable, the current version) and changed by what is posted. It prints a line a request.
// Start: mono TalvivioStub.exe PORT [DATAFILE]
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TalvivioStub
{
    public class Backend
    {
        public readonly JObject Data;
        public readonly JArray Schedules = new JArray();
        public readonly JArray Punches = new JArray();
        private HttpListener listener;

        public Backend(string dataFile)
        {
            Data = JObject.Parse(File.ReadAllText(dataFile));
        }

        public static void Main(string[] args)
        {
            string dataFile = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.json");
            new Backend(dataFile).Start(int.Parse(args[0]));
            Console.WriteLine("Talvivio stand-in on http://127.0.0.1:" + args[0] + "/api/v5/");
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start(int port)
        {
            listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    try { Handle(listener.GetContext()); }
                    catch (Exception) when (!listener.IsListening) { }
                }
            }) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Close();
        }

        private void Handle(HttpListenerContext context)
        {
            int status;
            JToken body;
            lock (Data)
            {
                try { status = Route(context.Request, out body); }
                catch (Exception e) { status = 400; body = Errors(e.Message); }
            }
            Console.WriteLine(context.Request.HttpMethod + " " + context.Request.Url.PathAndQuery + " " + status);
            context.Response.StatusCode = status;
            if (body != null)
            {
                byte[] bytes = Encoding.UTF8.GetBytes(body.ToString(Formatting.None));
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            }
            context.Response.Close();
        }

        private int Route(HttpListenerRequest request, out JToken body)
        {
            body = null;
            string text = new StreamReader(request.InputStream).ReadToEnd();
            string path = request.Url.AbsolutePath;
            if (path == "/generate_204") return 204;
            path = request.HttpMethod + " " + (path.StartsWith("/api/v5/") ? path.Substring(8) : path);
            if (path == "POST auth_user")
            {
                // System.Web's parser is left out: under Mono it swaps the process's configuration.
                var form = text.Split('&').Select(pair => pair.Split(new[] { '=' }, 2)).Where(pair => pair.Length == 2)
                    .ToDictionary(pair => Uri.UnescapeDataString(pair[0]), pair => Uri.UnescapeDataString(pair[1].Replace('+', ' ')));
                form.TryGetValue("email", out string email);
                form.TryGetValue("password", out string password);
                JToken user = Data["users"].FirstOrDefault(u => (string)u["email"] == email && (string)u["password"] == password);
                if (user == null)
                {
                    body = Errors("Invalid email or password");
                    return 401;
                }
                body = new JObject { ["auth_token"] = Token(user) };
                return 200;
            }
            if (path == "GET versions")
            {
                body = Data["version"];
                return 200;
            }
            // GetBranches sends the token bare, the other calls as Bearer.
            string token = Regex.Replace(request.Headers["Authorization"] ?? "", "^Bearer ", "");
            if (!Data["users"].Any(u => Token(u) == token))
            {
                body = Errors("Not authorized");
                return 401;
            }
            if (path == "GET admins/branches")
            {
                body = new JObject { ["data"] = Data["branches"] };
                return 200;
            }
            Match match = Regex.Match(path, @"^(\w+) attendpro/branches/(\d+)/(\w+)$");
            int branch = match.Success ? int.Parse(match.Groups[2].Value) : 0;
            if (!Data["branches"].Any(b => (int)b["id"] == branch))
            {
                body = Errors("Not found");
                return 404;
            }
            JObject posted = request.HttpMethod == "POST"
                ? JsonConvert.DeserializeObject<JObject>(text, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None })
                : null;
            switch (match.Groups[1].Value + " " + match.Groups[3].Value)
            {
                case "GET schedules":
                    body = SchedulesOn(branch, DateTime.ParseExact(request.QueryString["date"], "yyyy-MM-dd", CultureInfo.InvariantCulture));
                    return 200;
                case "GET biometric_identities":
                    body = new JArray((request.QueryString.GetValues("biometric_ids[]") ?? new string[0])
                        .Select(id => Person(branch, int.Parse(id))).Where(person => person != null)
                        .Select(person => new JObject
                        {
                            ["fullname"] = person["fullname"],
                            ["biometric_id"] = person["biometric_id"],
                            ["identifiable_id"] = person["identifiable_id"],
                            ["identifiable_type"] = person["identifiable_type"]
                        }));
                    return 200;
                case "POST punches":
                    body = AcceptPunches(branch, posted["punches"]);
                    return 200;
                case "POST attendances":
                    JToken attendance = posted["attendance"];
                    return Record(Schedules.FirstOrDefault(s => (int)s["branch_id"] == branch && (int)s["id"] == (int)attendance["schedule_id"]
                            && (string)s["schedulable_type"] == "Lecture" && (int)s["schedulable_id"] == (int)attendance["lecture_id"]),
                        attendance["student_attendances_attributes"], "id", "student_id", out body);
                case "POST exams":
                    JToken exam = posted["exam"];
                    // An exam is found by its subject and the result ids that its students carry.
                    return Record(Schedules.FirstOrDefault(s => (int)s["branch_id"] == branch && (string)s["schedulable_type"] != "Lecture"
                            && (int)s["schedulable_id"] == (int)exam["exam_subject_id"]
                            && exam["exam_results_attributes"].All(r => s["schedule_students"].Any(st => (int)st["exam_results_id"] == (int)r["id"]))),
                        exam["exam_results_attributes"], "exam_results_id", "id", out body);
            }
            body = Errors("Not found");
            return 404;
        }

        /// <summary>
        /// A user's token is made from its email and password, so it outlasts a restart.
        /// </summary>
        private static string Token(JToken user)
        {
            using (SHA256 sha = SHA256.Create())
            {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(user["email"] + "\n" + user["password"]));
                return BitConverter.ToString(hash).Replace("-", "").ToLowerInvariant();
            }
        }

        private JToken Person(int branch, int biometricId)
        {
            return Data["people"].FirstOrDefault(p => (int)p["branch_id"] == branch && (int)p["biometric_id"] == biometricId);
        }

        /// <summary>
        /// The branch's schedules on a day, made from its timetable when the day is first asked for.
        /// Ids come from the day and the timetable's order, so a restarted stand-in gives the same.
        /// </summary>
        private JArray SchedulesOn(int branch, DateTime date)
        {
            string day = date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            if (!Schedules.Any(s => (int)s["branch_id"] == branch && (string)s["schedule_date"] == day))
            {
                int id = (int)(date - new DateTime(2000, 1, 1)).TotalDays * 100;
                foreach (JToken entry in Data["timetable"].Where(t => (int)t["branch_id"] == branch))
                {
                    id++;
                    bool lecture = (string)entry["schedulable_type"] == "Lecture";
                    var students = new JArray();
                    foreach (int biometricId in entry["students"])
                    {
                        var student = new JObject { ["id"] = Person(branch, biometricId)["identifiable_id"], ["s_id"] = biometricId, ["on_leave"] = false };
                        if (lecture)
                        {
                            student["notes"] = "";
                        }
                        else
                        {
                            student["remark"] = "";
                            student["exam_results_id"] = id * 100 + students.Count + 1;
                        }
                        students.Add(student);
                    }
                    Schedules.Add(new JObject
                    {
                        ["branch_id"] = branch,
                        ["id"] = id,
                        ["schedulable_type"] = entry["schedulable_type"],
                        ["schedulable_id"] = entry["schedulable_id"],
                        ["schedule_name"] = entry["schedule_name"],
                        ["schedule_date"] = day,
                        ["start_time"] = day + "T" + entry["start"] + ":00",
                        ["end_time"] = day + "T" + entry["end"] + ":00",
                        ["is_marked"] = false,
                        ["is_cancelled"] = false,
                        ["schedule_students"] = students
                    });
                }
            }
            return new JArray(Schedules.Where(s => (int)s["branch_id"] == branch && (string)s["schedule_date"] == day));
        }

        /// <summary>
        /// Takes a punch of a person that the branch knows, typed IN or OUT, at a readable time; a
        /// punch sent again is stored once. Answers with the punches taken.
        /// </summary>
        private JArray AcceptPunches(int branch, JToken punches)
        {
            var accepted = new JArray();
            foreach (JToken punch in punches)
            {
                string status = (string)punch["status"];
                DateTime at;
                if (Person(branch, (int)punch["sid"]) == null || (status != "IN" && status != "OUT")
                    || !DateTime.TryParseExact((string)punch["punched_at"], "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out at))
                {
                    continue;
                }
                var taken = new JObject { ["sid"] = punch["sid"], ["status"] = status, ["punched_at"] = punch["punched_at"], ["is_valid"] = true };
                if (!Punches.Any(p => (int)p["branch_id"] == branch && (int)p["sid"] == (int)taken["sid"] && (string)p["punched_at"] == (string)taken["punched_at"]))
                {
                    Punches.Add(new JObject(taken) { ["branch_id"] = branch });
                }
                accepted.Add(taken);
            }
            return accepted;
        }

        /// <summary>Records each student's presence on the schedule and marks it.</summary>
        private int Record(JToken schedule, JToken attributes, string studentKey, string attributeKey, out JToken body)
        {
            if (schedule == null)
            {
                body = Errors("No such schedule");
                return 422;
            }
            foreach (JToken attribute in attributes)
            {
                JToken student = schedule["schedule_students"].FirstOrDefault(s => (int)s[studentKey] == (int)attribute[attributeKey]);
                if (student != null)
                {
                    student["is_present"] = !(bool)attribute["is_absent"];
                }
            }
            schedule["is_marked"] = true;
            body = schedule;
            return 200;
        }

        private static JObject Errors(string message)
        {
            return new JObject { ["errors"] = new JArray(message) };
        }
    }
}
