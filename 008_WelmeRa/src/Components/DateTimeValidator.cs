/*
 * Checks whether text parses as a date, and builds one DateTime from the day of one string and the
 * time of day of another.
 */
using System;
using WelmeRa;

namespace WelmeRa.Components {
	
	public sealed class DateTimeValidator : TextValidator {
		public DateTimeValidator(string infoText, string errorText) : base(infoText, errorText) {}

		public override bool Valid(String text) {
			try {
				// With no time string the time part stays midnight, so only the date text is
				// tested, and any parse exception means invalid.
				this.ParseDateTime(text,null);
			} catch {
				return false;
			}
			return true;
		}

		public DateTime ParseDateTime(string textDate, string textTime) {
			DateTime dt_tag	= DateTime.MinValue;
            DateTime dt_zeit = DateTime.MinValue;

			if (textDate != null && textDate != "") {
				dt_tag	= System.DateTime.Parse(textDate); 
            }
            if (textTime != null && textTime != "") {
                dt_zeit = System.DateTime.Parse(textTime);
            }
            // A missing part falls back to DateTime.MinValue, so no date gives 1 January of year
            // 1; milliseconds are dropped.
            return new DateTime(dt_tag.Year, dt_tag.Month, dt_tag.Day, dt_zeit.Hour, dt_zeit.Minute, dt_zeit.Second);
		} 
	}
} // namespace
