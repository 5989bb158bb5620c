/*
 * Holds one achievement change as key, change type and integer value, converting it to and from
 * text like "k,Set,5".
 */
using System;

public class AchievementValue {
	public string Key;
	public AchievementChangeType Type;
	public int Value;

	public static AchievementValue Make(string key, AchievementChangeType type, int value = 0) {
		return new AchievementValue {
			Key = key,
			Type = type,
			Value = value,
		};
	}

	public static AchievementValue Parse(string str) {
		var data = new AchievementValue();

		if (string.IsNullOrEmpty(str)) {
			return null;
		}

		// Null comes back for fewer than three fields or an unparsable type or number; extra
		// fields are ignored, so keys must not contain commas.
		var items = str.Split(',');
		if (items.Length < 3) {
			return null;
		}

		try {
			data.Key = items[0];
			data.Type = (AchievementChangeType)Enum.Parse(typeof(AchievementChangeType), items[1]);
			data.Value = int.Parse(items[2]);
		} catch {
			return null;
		}

		return data;
	}

	public string Serialize() {
		return string.Format("{0},{1},{2}", Key, Type, Value);
	}
}
