// Stand-in for UnityEngine.AzureSky.AzureTimeController (AzureSky plug-in), written from this project's callers.
using System;
using System.Globalization;
using UnityEngine.UI;

namespace UnityEngine.AzureSky
{
    /// <summary>
    /// Time of day and calendar. Each frame the timeline (hours, 0-24) moves by 24 h per dayLength real minutes in
    /// timeDirection, or along a started timeline transition; passing midnight shifts the date as repeatMode allows.
    /// Rotations are Euler angles of a light shining from the body: x altitude, y azimuth + 180 (north is +z, east +x).
    /// </summary>
    public partial class AzureTimeController : MonoBehaviour
    {
        public AzureTimeSystem timeSystem;
        public AzureTimeDirection timeDirection;
        public AzureTimeRepeatMode repeatMode;
        public float timeline = 6f;
        public int hour = 6;
        public int minute;
        public int day = 1;
        public int month = 1;
        public int year = 2020;
        /// <summary>Index of the current day in DayList.</summary>
        public int selectedCalendarDay;
        public float latitude;
        public float longitude;
        /// <summary>Hours the local time is ahead of UTC.</summary>
        public float utc;
        /// <summary>Real minutes a whole day lasts; 0 or less stops the clock.</summary>
        public float dayLength = 24f;
        /// <summary>When set, the time of day is dayLengthCurve evaluated at the timeline.</summary>
        public bool isTimeEvaluatedByCurve;
        public AnimationCurve dayLengthCurve = AnimationCurve.Linear(0f, 0f, 24f, 24f);
        public string[] WeekList = { "Sunday", "Monday", "Tuesday", "Wednesday", "Thursday", "Friday", "Saturday" };
        public string[] MonthList = { "January", "February", "March", "April", "May", "June", "July", "August", "September", "October", "November", "December" };
        /// <summary>The month as a six-week grid from Sunday: day numbers, "" outside the month.</summary>
        public string[] DayList = new string[42];

        float transitionTime, transitionSource, transitionDestination, transitionElapsed = -1f;

        void Start()
        {
            UpdateCalendar();
            UpdateTimeSystem();
        }

        void Update()
        {
            if (transitionElapsed >= 0f)
            {
                transitionElapsed += Time.deltaTime;
                float k = transitionTime > 0f ? Mathf.Clamp01(transitionElapsed / transitionTime) : 1f;
                timeline = Mathf.Lerp(transitionSource, transitionDestination, k);
                if (k >= 1f)
                    transitionElapsed = -1f;
            }
            else if (dayLength > 0f)
                timeline += (timeDirection == AzureTimeDirection.Forward ? 1f : -1f) * 24f / (dayLength * 60f) * Time.deltaTime;
            for (; timeline >= 24f; timeline -= 24f)
                ShiftDay(1, repeatMode);
            for (; timeline < 0f; timeline += 24f)
                ShiftDay(-1, repeatMode);
            UpdateTimeSystem();
        }

        float GetTimeOfDay()
        {
            float t = isTimeEvaluatedByCurve && dayLengthCurve != null ? dayLengthCurve.Evaluate(timeline) : timeline;
            return Mathf.Clamp(t, 0f, 23.9999f);
        }

        /// <summary>Sets hour and minute from the time of day.</summary>
        public void UpdateTimeSystem()
        {
            float t = GetTimeOfDay();
            hour = (int)t;
            minute = (int)((t - hour) * 60f);
        }

        /// <summary>Brings the date into range and fills DayList and selectedCalendarDay for its month.</summary>
        public void UpdateCalendar()
        {
            year = Mathf.Clamp(year, 1, 9999);
            month = Mathf.Clamp(month, 1, 12);
            int days = DateTime.DaysInMonth(year, month), first = GetDayOfWeek(1, month, year);
            day = Mathf.Clamp(day, 1, days);
            for (int i = 0; i < DayList.Length; i++)
                DayList[i] = i >= first && i < first + days ? (i - first + 1).ToString() : "";
            selectedCalendarDay = first + day - 1;
        }

        public int GetDayOfWeek()
        {
            return GetDayOfWeek(day, month, year);
        }

        /// <summary>0 for Sunday to 6 for Saturday (Zeller's congruence, Gregorian calendar).</summary>
        public int GetDayOfWeek(int day, int month, int year)
        {
            if (month < 3)
            {
                month += 12;
                year--;
            }
            int k = year % 100, j = year / 100;
            return ((day + 13 * (month + 1) / 5 + k + k / 4 + j / 4 + 5 * j) % 7 + 6) % 7;
        }

        public string GetDayOfWeekString()
        {
            return WeekList[GetDayOfWeek()];
        }

        public string GetDayOfWeekString(int day, int month, int year)
        {
            return WeekList[GetDayOfWeek(day, month, year)];
        }

        public void SetTimeline(float value)
        {
            timeline = value;
            UpdateTimeSystem();
        }

        public void SetTimeline(Slider slider)
        {
            SetTimeline(slider.value);
        }

        /// <summary>Seconds a timeline transition lasts.</summary>
        public void SetTimelineTransitionTime(float value)
        {
            transitionTime = value;
        }

        /// <summary>Timeline value a transition starts from.</summary>
        public void SetTimelineSourceTransitionTime(float value)
        {
            transitionSource = value;
        }

        /// <summary>Timeline value a transition ends at.</summary>
        public void SetTimelineDestinationTransitionTime(float value)
        {
            transitionDestination = value;
        }

        public void StartTimelineTransition()
        {
            transitionElapsed = 0f;
            SetTimeline(transitionSource);
        }

        public void StartTimelineTransition(float timelineTransitionTime)
        {
            transitionTime = timelineTransitionTime;
            StartTimelineTransition();
        }

        public void StartTimelineTransition(float sourceTransitionTime, float destinationTransitionTime)
        {
            transitionSource = sourceTransitionTime;
            transitionDestination = destinationTransitionTime;
            StartTimelineTransition();
        }

        public void StartTimelineTransition(float timelineTransitionTime, float sourceTransitionTime, float destinationTransitionTime)
        {
            transitionTime = timelineTransitionTime;
            StartTimelineTransition(sourceTransitionTime, destinationTransitionTime);
        }

        public void SetNewDate(int day, int month, int year)
        {
            this.day = day;
            this.month = month;
            this.year = year;
            UpdateCalendar();
        }

        public void SetNewDay(int day)
        {
            this.day = day;
            UpdateCalendar();
        }

        public void IncreaseDay()
        {
            ShiftDay(1, AzureTimeRepeatMode.Off);
        }

        public void DecreaseDay()
        {
            ShiftDay(-1, AzureTimeRepeatMode.Off);
        }

        public void SetNewMonth(int month)
        {
            this.month = month;
            UpdateCalendar();
        }

        public void IncreaseMonth()
        {
            ShiftMonth(1, AzureTimeRepeatMode.Off);
            UpdateCalendar();
        }

        public void DecreaseMonth()
        {
            ShiftMonth(-1, AzureTimeRepeatMode.Off);
            UpdateCalendar();
        }

        public void SetNewYear(int year)
        {
            this.year = year;
            UpdateCalendar();
        }

        public void IncreaseYear()
        {
            year++;
            UpdateCalendar();
        }

        public void DecreaseYear()
        {
            year--;
            UpdateCalendar();
        }

        /// <summary>Moves the date a day; ByDay keeps the day, ByMonth wraps within the month, ByYear within the year.</summary>
        void ShiftDay(int dir, AzureTimeRepeatMode mode)
        {
            UpdateCalendar();
            if (mode == AzureTimeRepeatMode.ByDay)
                return;
            day += dir;
            if (day < 1 || day > DateTime.DaysInMonth(year, month))
            {
                if (mode != AzureTimeRepeatMode.ByMonth)
                    ShiftMonth(dir, mode);
                day = dir > 0 ? 1 : DateTime.DaysInMonth(Mathf.Clamp(year, 1, 9999), month);
            }
            UpdateCalendar();
        }

        void ShiftMonth(int dir, AzureTimeRepeatMode mode)
        {
            month += dir;
            if (month >= 1 && month <= 12)
                return;
            month = dir > 0 ? 1 : 12;
            if (mode != AzureTimeRepeatMode.ByYear)
                year += dir;
        }

        DateTime LocalTime()
        {
            int y = Mathf.Clamp(year, 1, 9999), m = Mathf.Clamp(month, 1, 12);
            return new DateTime(y, m, Mathf.Clamp(day, 1, DateTime.DaysInMonth(y, m))).AddHours(GetTimeOfDay());
        }

        public string GetDateString()
        {
            return GetDateString("MM/dd/yyyy");
        }

        public string GetDateString(string format)
        {
            return LocalTime().ToString(format, CultureInfo.InvariantCulture);
        }

        /// <summary>Simple: the sun turns about the north axis, rising in the east at 6 h, tilted by latitude and longitude.</summary>
        public Quaternion GetCelestialRotation()
        {
            if (timeSystem == AzureTimeSystem.Realistic)
                return Quaternion.Euler(GetSunRealisticRotation());
            return Quaternion.Euler(latitude, longitude, 0f) * Quaternion.Euler(GetTimeOfDay() * 15f - 90f, 270f, 0f);
        }

        public Vector3 GetSunRealisticRotation()
        {
            double d = DaysSinceJ2000(), m = Rad(357.5291 + 0.98560028 * d);
            double lambda = m + Rad(1.9148 * Math.Sin(m) + 0.02 * Math.Sin(2 * m) + 0.0003 * Math.Sin(3 * m) + 282.9372);
            return Horizontal(lambda, 0, d);
        }

        public Vector3 GetMoonRealisticRotation()
        {
            double d = DaysSinceJ2000();
            double l = Rad(218.316 + 13.176396 * d), m = Rad(134.963 + 13.064993 * d), f = Rad(93.272 + 13.22935 * d);
            return Horizontal(l + Rad(6.289 * Math.Sin(m)), Rad(5.128 * Math.Sin(f)), d);
        }

        double DaysSinceJ2000()
        {
            return (LocalTime().AddHours(-utc) - new DateTime(2000, 1, 1, 12, 0, 0)).TotalDays;
        }

        static double Rad(double degrees)
        {
            return degrees * Math.PI / 180.0;
        }

        /// <summary>Ecliptic longitude/latitude (radians) to the light's Euler angles at this place and time.</summary>
        Vector3 Horizontal(double lambda, double beta, double d)
        {
            double e = Rad(23.4397), phi = Rad(latitude);
            double ra = Math.Atan2(Math.Sin(lambda) * Math.Cos(e) - Math.Tan(beta) * Math.Sin(e), Math.Cos(lambda));
            double dec = Math.Asin(Math.Sin(beta) * Math.Cos(e) + Math.Cos(beta) * Math.Sin(e) * Math.Sin(lambda));
            double h = Rad(280.16 + 360.9856235 * d + longitude) - ra;
            double alt = Math.Asin(Math.Sin(phi) * Math.Sin(dec) + Math.Cos(phi) * Math.Cos(dec) * Math.Cos(h));
            double az = Math.Atan2(Math.Sin(h), Math.Cos(h) * Math.Sin(phi) - Math.Tan(dec) * Math.Cos(phi));
            return new Vector3((float)(alt * 180.0 / Math.PI), (float)(((az * 180.0 / Math.PI) % 360.0 + 360.0) % 360.0), 0f);
        }
    }
}
