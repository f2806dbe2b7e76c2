/*
 * Converts DateTime values for JsonFx by storing year, month, day, hour, minute and second as
 * separate entries and building a new DateTime from them on read. Milliseconds and DateTimeKind
 * are not stored, so a round trip returns an Unspecified-kind value cut down to whole seconds.
 */
using System;
using System.Collections.Generic;
using JsonFx.Json;

namespace JalneRen{
	public class DateTimeConverter : JsonConverter {
		public override bool CanConvert(Type t) {
			return t == typeof(DateTime);
		}

		public override Dictionary<string, object> WriteJson(Type type, object value) {
			DateTime date = (DateTime)value;
			Dictionary<string, object> result = new Dictionary<string, object>();
			result.Add("y", date.Year);
			result.Add("m", date.Month);
			result.Add("d", date.Day);
			result.Add("hh", date.Hour);
			result.Add("mm", date.Minute);
			result.Add("ss", date.Second);
			return result;
		}

		public override object ReadJson(Type type, Dictionary<string, object> value) {
			// Parsing through ToString accepts whatever numeric type the reader produced; a
			// missing key or an impossible date throws.
			int year = int.Parse(value["y"].ToString());
			int month = int.Parse(value["m"].ToString());
			int day = int.Parse(value["d"].ToString());
			int hour = int.Parse(value["hh"].ToString());
			int minute = int.Parse(value["mm"].ToString());
			int second = int.Parse(value["ss"].ToString());
			return new DateTime(year, month, day, hour, minute, second);
		}
	}
}
