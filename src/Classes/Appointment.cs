/*
 * Plain data holder for one calendar appointment: id, name, start and alarm times, duration,
 * all-day flag, organizer, folder and location.
 */
namespace Z_Notifier.Classes
{
    public class Appointment
    {
        public string id { get; set; }
        public string name { get; set; }
        public long startTime { get; set; }
        public long alarmTime { get; set; }
        public long duration { get; set; }
        public bool allDay { get; set; }
        public string organizer { get; set; }
        public string folder { get; set; }
        public string location { get; set; }
    }
}
