/*
 * Holds saved progress as keyed tables and converts the whole set to and from one JSON object. The
 * tables are levels, points and experience per hero, building and spell levels, owned artifacts,
 * equipped ints per hero and slot, skill lists and backpack sizes. SerializeJson writes each
 * non-null dictionary under a key equal to its field name, and DeserializeJson reads the same keys
 * back. A field is replaced only when its key is present. Enum keys are read with Enum.Parse after
 * DecodeEncodedNonAsciiCharacters, and pint values pass through GetForSave and pint.Parse. Each
 * dictionary entry, in both directions, sits inside a JsonHelper.PushMemberName/PopMemberName
 * pair.
 */
using System;
using System.Collections.Generic;
using Boomlagoon.JSON;

public class SessionProgress
{
	/// <summary>
	/// Each table starts empty, so a section missing from the JSON leaves an empty dictionary
	/// rather than null.
	/// </summary>
	public Dictionary<MonsterKind, pint> HeroLevel = new Dictionary<MonsterKind, pint>();
	public Dictionary<MonsterKind, pint> SkillPoints = new Dictionary<MonsterKind, pint>();
	public Dictionary<MonsterKind, pint> Experience = new Dictionary<MonsterKind, pint>();
	public Dictionary<MonsterKind, pint> MonsterLevel = new Dictionary<MonsterKind, pint>();
	public Dictionary<BuildingKind, pint> BuildingLevel = new Dictionary<BuildingKind, pint>();
	public Dictionary<SpellKind, pint> HeroSpellLevel = new Dictionary<SpellKind, pint>();
	/// <summary>
	/// This table has two levels: hero kind, then skill kind.
	/// </summary>
	public Dictionary<MonsterKind, Dictionary<SkillKind, pint>> HeroSkillLevel = new Dictionary<MonsterKind, Dictionary<SkillKind, pint>>();

	/// <summary>
	/// Keyed by int. In JSON each key is written as its decimal text and read back with int.Parse.
	/// </summary>
	public Dictionary<int, Artifact> Artifacts = new Dictionary<int, Artifact>();
	/// <summary>
	/// Maps hero kind to slot to a list of ints, which is saved as a JSON array of longs.
	/// </summary>
	public Dictionary<MonsterKind, Dictionary<ArtifactSlot, List<int>>> EquippedArtifacts = new Dictionary<MonsterKind, Dictionary<ArtifactSlot, List<int>>>();
	/// <summary>
	/// Has no initializer and is neither written nor read by the JSON methods here, so it stays
	/// null until assigned elsewhere.
	/// </summary>
	internal Dictionary<ArtifactKind, int> ArtifactCount;

	/// <summary>
	/// Holds a list of ints per hero, saved as a JSON array of longs.
	/// </summary>
	public Dictionary<MonsterKind, List<int>> SkillsForUpgrade = new Dictionary<MonsterKind, List<int>>();
	public Dictionary<MonsterKind, pint> BackpackSize = new Dictionary<MonsterKind, pint>();

	public SessionProgress()
	{
	}

	/// <summary>
	/// Hands the string to JsonObject.Parse unchanged and returns null when that gives a null
	/// object.
	/// </summary>
	public static SessionProgress Deserialize(string s)
	{
		return DeserializeJson(JsonObject.Parse(s));
	}

	public static SessionProgress DeserializeJson(JsonObject source)
	{
		if (source == null)
			return null;

		// Starts from the constructor's empty tables. Each block below swaps in a new dictionary
		// only when its section exists.
		var result = new SessionProgress();

		{
			var obj = source.GetObject("HeroLevel");
			// Each section uses the same pattern: parse the key, push its name, parse the value,
			// pop, then Add. Add throws ArgumentException if a parsed key is already present.
			if (obj != null)
			{
				result.HeroLevel = new Dictionary<MonsterKind, pint>();
				foreach (var item in obj)
				{
					// Enum.Parse throws on a name that is not a MonsterKind member, and nothing
					// here catches it, so the whole load fails.
					var key = (MonsterKind)Enum.Parse(typeof(MonsterKind), item.Key.DecodeEncodedNonAsciiCharacters());
					JsonHelper.PushMemberName(key.ToString());

					// item.Value.Obj is the nested object that GetForSave produced and pint.Parse
					// reads back.
					pint value = pint.Parse(item.Value.Obj);
					JsonHelper.PopMemberName();

					result.HeroLevel.Add(key, value);
				}
			}
		}

		{
			var obj = source.GetObject("SkillPoints");
			if (obj != null)
			{
				result.SkillPoints = new Dictionary<MonsterKind, pint>();
				foreach (var item in obj)
				{
					var key = (MonsterKind)Enum.Parse(typeof(MonsterKind), item.Key.DecodeEncodedNonAsciiCharacters());
					JsonHelper.PushMemberName(key.ToString());

					pint value = pint.Parse(item.Value.Obj);
					JsonHelper.PopMemberName();
					result.SkillPoints.Add(key, value);
				}
			}
		}

		{
			var obj = source.GetObject("Experience");
			if (obj != null)
			{
				result.Experience = new Dictionary<MonsterKind, pint>();
				foreach (var item in obj)
				{
					var key = (MonsterKind)Enum.Parse(typeof(MonsterKind), item.Key.DecodeEncodedNonAsciiCharacters());
					JsonHelper.PushMemberName(key.ToString());

					pint value = pint.Parse(item.Value.Obj);
					JsonHelper.PopMemberName();
					result.Experience.Add(key, value);
				}
			}
		}

		{
			var obj = source.GetObject("MonsterLevel");
			if (obj != null)
			{
				result.MonsterLevel = new Dictionary<MonsterKind, pint>();
				foreach (var item in obj)
				{
					var key = (MonsterKind)Enum.Parse(typeof(MonsterKind), item.Key.DecodeEncodedNonAsciiCharacters());
					JsonHelper.PushMemberName(key.ToString());

					pint value = pint.Parse(item.Value.Obj);
					JsonHelper.PopMemberName();
					result.MonsterLevel.Add(key, value);
				}
			}
		}

		{
			var obj = source.GetObject("BuildingLevel");
			if (obj != null)
			{
				result.BuildingLevel = new Dictionary<BuildingKind, pint>();
				foreach (var item in obj)
				{
					// Uses the same pattern as HeroLevel, but the keys parse as BuildingKind.
					var key = (BuildingKind)Enum.Parse(typeof(BuildingKind), item.Key.DecodeEncodedNonAsciiCharacters());
					JsonHelper.PushMemberName(key.ToString());

					pint value = pint.Parse(item.Value.Obj);
					JsonHelper.PopMemberName();
					result.BuildingLevel.Add(key, value);
				}
			}
		}

		{
			var obj = source.GetObject("HeroSpellLevel");
			if (obj != null)
			{
				result.HeroSpellLevel = new Dictionary<SpellKind, pint>();
				foreach (var item in obj)
				{
					// Here the keys parse as SpellKind.
					var key = (SpellKind)Enum.Parse(typeof(SpellKind), item.Key.DecodeEncodedNonAsciiCharacters());
					JsonHelper.PushMemberName(key.ToString());

					pint value = pint.Parse(item.Value.Obj);
					JsonHelper.PopMemberName();
					result.HeroSpellLevel.Add(key, value);
				}
			}
		}

		{
			var obj = source.GetObject("HeroSkillLevel");
			if (obj != null)
			{
				result.HeroSkillLevel = new Dictionary<MonsterKind, Dictionary<SkillKind, pint>>();
				foreach (var item in obj)
				{
					var key = (MonsterKind)Enum.Parse(typeof(MonsterKind), item.Key.DecodeEncodedNonAsciiCharacters());
						// The hero name stays pushed across the inner loop and is popped only
						// after all of that hero's skill entries, so each skill name is pushed on
						// top of it.
						JsonHelper.PushMemberName(key.ToString());

					var subResult = new Dictionary<SkillKind, pint>();
					foreach (var subItem in item.Value.Obj)
					{
						// Second-level keys parse as SkillKind, and each gets its own push and
						// pop.
						var subKey = (SkillKind)Enum.Parse(typeof(SkillKind), subItem.Key.DecodeEncodedNonAsciiCharacters());
						JsonHelper.PushMemberName(subKey.ToString());

						pint subValue = pint.Parse(subItem.Value.Obj);
						JsonHelper.PopMemberName();
						subResult.Add(subKey, subValue);
					}
					JsonHelper.PopMemberName();
					result.HeroSkillLevel.Add(key, subResult);
				}
			}
		}

		{
			var obj = source.GetObject("Artifacts");
			if (obj != null)
			{
				result.Artifacts = new Dictionary<int, Artifact>();
				foreach (var item in obj)
				{
					// int.Parse throws FormatException on a key that is not an integer.
					var key = int.Parse(item.Key);
					JsonHelper.PushMemberName(key.ToString());
					// If Obj is null, Artifact.DeserializeJson returns null, and that null is
					// stored under the key.
					var value = Artifact.DeserializeJson(item.Value.Obj);
					JsonHelper.PopMemberName();
					result.Artifacts.Add(key, value);
				}
			}
		}
		{
			var obj = source.GetObject("EquippedArtifacts");
			if (obj != null)
			{
				result.EquippedArtifacts = new Dictionary<MonsterKind, Dictionary<ArtifactSlot, List<int>>>();
				foreach (var item in obj)
				{
					var key = (MonsterKind)Enum.Parse(typeof(MonsterKind), item.Key.DecodeEncodedNonAsciiCharacters());
					JsonHelper.PushMemberName(key.ToString());
					var value = new Dictionary<ArtifactSlot, List<int>>();
					// The second level maps ArtifactSlot names to JSON arrays.
					foreach (var pair in item.Value.Obj)
					{
						var artifactSlot = (ArtifactSlot)Enum.Parse(typeof(ArtifactSlot), pair.Key.DecodeEncodedNonAsciiCharacters());
						JsonHelper.PushMemberName(artifactSlot.ToString());
						var artifactKeys = new List<int>();
						foreach (var artifactKeyJson in pair.Value.Array)
						{
							// Each array element pushes the slot name again, and the pop right
							// after balances it.
							JsonHelper.PushMemberName(artifactSlot.ToString());
							// Reads the element as a long and casts it to int, reversing the
							// (long) cast used in SerializeJson.
							int artifactKey = (int)artifactKeyJson.Long;
							JsonHelper.PopMemberName();
							artifactKeys.Add(artifactKey);

						}

						JsonHelper.PopMemberName();
						value.Add(artifactSlot, artifactKeys);
					}
					JsonHelper.PopMemberName();
					result.EquippedArtifacts.Add(key, value);
				}
			}
		}
		{
			var obj = source.GetObject("SkillsForUpgrade");
			if (obj != null)
			{
				result.SkillsForUpgrade = new Dictionary<MonsterKind, List<int>>();
				foreach (var item in obj)
				{
					var key = (MonsterKind)Enum.Parse(typeof(MonsterKind), item.Key.DecodeEncodedNonAsciiCharacters());
					JsonHelper.PushMemberName(key.ToString());
					var skillKinds = new List<int>();
					// Works like the slot arrays above, except each element pushes the hero name.
					foreach (var skillKindJson in item.Value.Array)
					{
						JsonHelper.PushMemberName(key.ToString());
						int skillKind = (int)skillKindJson.Long;
						JsonHelper.PopMemberName();
						skillKinds.Add(skillKind);
					}

					JsonHelper.PopMemberName();
					result.SkillsForUpgrade.Add(key, skillKinds);
				}
			}
		}
		{
			var obj = source.GetObject("BackpackSize");
			if (obj != null)
			{
				result.BackpackSize = new Dictionary<MonsterKind, pint>();
				foreach (var item in obj)
				{
					// BackpackSize is the last section and follows the HeroLevel pattern.
					var key = (MonsterKind)Enum.Parse(typeof(MonsterKind), item.Key.DecodeEncodedNonAsciiCharacters());

					JsonHelper.PushMemberName(key.ToString());

					pint value = pint.Parse(item.Value.Obj);

					JsonHelper.PopMemberName();
					result.BackpackSize.Add(key, value);
				}
			}
		}

		// A section missing from the source keeps its empty default here.
		return result;
	}

	public string Serialize()
	{
		return "/*json*/" + SerializeJson().ToString();
	}

	public JsonObject SerializeJson()
	{
		var result = new JsonObject();

		// Null fields are skipped and their keys left out, so DeserializeJson keeps its empty
		// default for them.
		if (HeroLevel != null)
		{
			var container = new JsonObject();
			foreach (var item in HeroLevel)
			{
				JsonHelper.PushMemberName(item.Key.ToString());
				// Writes the value through GetForSave, the form pint.Parse expects when loading.
				container.Add(item.Key.ToString(), item.Value.GetForSave());
				JsonHelper.PopMemberName();
			}
			result.Add("HeroLevel", container);
		}

		if (SkillPoints != null)
		{
			var container = new JsonObject();
			foreach (var item in SkillPoints)
			{
				JsonHelper.PushMemberName(item.Key.ToString());
				container.Add(item.Key.ToString(), item.Value.GetForSave());
				JsonHelper.PopMemberName();
			}
			result.Add("SkillPoints", container);
		}

		if (Experience != null)
		{
			var container = new JsonObject();
			foreach (var item in Experience)
			{
				JsonHelper.PushMemberName(item.Key.ToString());
				container.Add(item.Key.ToString(), item.Value.GetForSave());
				JsonHelper.PopMemberName();
			}
			result.Add("Experience", container);
		}

		if (MonsterLevel != null)
		{
			var container = new JsonObject();
			foreach (var item in MonsterLevel)
			{
				JsonHelper.PushMemberName(item.Key.ToString());
				container.Add(item.Key.ToString(), item.Value.GetForSave());
				JsonHelper.PopMemberName();
			}
			result.Add("MonsterLevel", container);
		}

		if (BuildingLevel != null)
		{
			var container = new JsonObject();
			foreach (var item in BuildingLevel)
			{
				JsonHelper.PushMemberName(item.Key.ToString());
				container.Add(item.Key.ToString(), item.Value.GetForSave());
				JsonHelper.PopMemberName();
			}
			result.Add("BuildingLevel", container);
		}

		if (HeroSpellLevel != null)
		{
			var container = new JsonObject();
			foreach (var item in HeroSpellLevel)
			{
				JsonHelper.PushMemberName(item.Key.ToString());
				container.Add(item.Key.ToString(), item.Value.GetForSave());
				JsonHelper.PopMemberName();
			}
			result.Add("HeroSpellLevel", container);
		}

		if (HeroSkillLevel != null)
		{
			var container = new JsonObject();
			foreach (var item in HeroSkillLevel)
			{
				// The hero name stays pushed while its skill entries are written, mirroring the
				// read order in DeserializeJson.
				JsonHelper.PushMemberName(item.Key.ToString());
				var subContainer = new JsonObject();
				foreach (var subItem in item.Value)
				{
						JsonHelper.PushMemberName(subItem.Key.ToString());
					subContainer.Add(subItem.Key.ToString(), subItem.Value.GetForSave());
					JsonHelper.PopMemberName();
				}
				container.Add(item.Key.ToString(), subContainer);
				JsonHelper.PopMemberName();
			}
			result.Add("HeroSkillLevel", container);
		}
		if (Artifacts != null)
		{
			var container = new JsonObject();
			foreach (var item in Artifacts)
			{
				JsonHelper.PushMemberName(item.Key.ToString());
				// Each artifact writes its own object through Artifact.SerializeJson, under its
				// int key as text.
				container.Add(item.Key.ToString(), item.Value.SerializeJson());
				JsonHelper.PopMemberName();
			}
			result.Add("Artifacts", container);
		}
		if (EquippedArtifacts != null)
		{
			var container = new JsonObject();
			foreach (var heroEntry in EquippedArtifacts)
			{
				JsonHelper.PushMemberName(heroEntry.Key.ToString());
				var subContainer = new JsonObject();
				foreach (var subItem in heroEntry.Value)
				{
					JsonHelper.PushMemberName(subItem.Key.ToString());
					// Each slot list becomes a JSON array, with every int widened to long.
					var arr = new JSONArray();
					foreach (var item in subItem.Value)
						arr.Add((long)item);
					subContainer.Add(subItem.Key.ToString(), arr);
					JsonHelper.PopMemberName();
				}
				container.Add(heroEntry.Key.ToString(), subContainer);
				JsonHelper.PopMemberName();
			}
			result.Add("EquippedArtifacts", container);
		}
		if (SkillsForUpgrade != null)
		{
			var container = new JsonObject();
			foreach (var heroEntry in SkillsForUpgrade)
			{
				JsonHelper.PushMemberName(heroEntry.Key.ToString());
				// Each hero's skill list is saved the same way, as an array of longs.
				var arr = new JSONArray();
				foreach (var item in heroEntry.Value)
					arr.Add((long)item);
				container.Add(heroEntry.Key.ToString(), arr);
				JsonHelper.PopMemberName();
			}
			result.Add("SkillsForUpgrade", container);
		}
		if (BackpackSize != null)
		{
			var container = new JsonObject();
			foreach (var item in BackpackSize)
			{
				JsonHelper.PushMemberName(item.Key.ToString());
				container.Add(item.Key.ToString(), item.Value.GetForSave());
				JsonHelper.PopMemberName();
			}
			result.Add("BackpackSize", container);
		}
		// Only non-null fields appear in the result.
		return result;
	}
}
