// Part of the stand-in for the program's servers: the file of users it accepts (students.json): the students with
// their sessions' activities, the teachers, and the cloud site code it knows, if any.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace Servers
{
    public class Roster
    {
        public List<RosterStudent> Students { get; set; } = new List<RosterStudent>();

        public List<RosterUser> Teachers { get; set; } = new List<RosterUser>();

        public string SiteCode { get; set; }

        public static Roster Read(string path)
        {
            return JsonSerializer.Deserialize<Roster>(File.ReadAllText(path),
                new JsonSerializerOptions { PropertyNameCaseInsensitive = true, ReadCommentHandling = JsonCommentHandling.Skip });
        }
    }
}
