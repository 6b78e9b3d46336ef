using System;
using System.Collections.Generic;
using System.Globalization;
using JsonFx.Json;

namespace BelroLix.Domain
{
	/// <summary>
	/// A saved record: typed values kept as invariant text under keys (m_Data), and nested records
	/// (m_DataObjects). Every change marks the record's state dirty; nested records share the
	/// state of the record they were read from.
	/// </summary>
	public class PersistentData
	{
		public Dictionary<string, string> m_Data = new Dictionary<string, string>();
		public Dictionary<string, PersistentData> m_DataObjects = new Dictionary<string, PersistentData>();

		private PersistentDataState m_State;

		/// <summary>
		/// Reads a record from its JSON (empty text gives an empty record) and gives it the state.
		/// </summary>
		public static PersistentData CreatePersistentDataFromJSon(string json, PersistentDataState state)
		{
			PersistentData data = JsonReader.Deserialize<PersistentData>(json) ?? new PersistentData();
			data.PassdownPeristentState(state);
			return data;
		}

		/// <summary>
		/// Gives the record and every nested record the state.
		/// </summary>
		public void PassdownPeristentState(PersistentDataState state)
		{
			m_State = state;
			m_Data = m_Data ?? new Dictionary<string, string>();
			m_DataObjects = m_DataObjects ?? new Dictionary<string, PersistentData>();
			foreach (PersistentData child in m_DataObjects.Values)
			{
				child.PassdownPeristentState(state);
			}
		}

		public void ChangeAutoUpdate(bool autoUpdate)
		{
			m_State.autoUpdate = autoUpdate;
		}

		/// <summary>
		/// The value under the key, or the default when there is none or it does not read as a T.
		/// </summary>
		public T GetValue<T>(string key, T defaultValue)
		{
			string text;
			if (!m_Data.TryGetValue(key, out text))
			{
				return defaultValue;
			}
			try
			{
				if (typeof(T) == typeof(DateTime))
				{
					return (T)(object)DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
				}
				return (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
			}
			catch (FormatException)
			{
				return defaultValue;
			}
			catch (OverflowException)
			{
				return defaultValue;
			}
		}

		public void SetValue<T>(string key, T value)
		{
			object boxed = value;
			string text = boxed is DateTime ? ((DateTime)boxed).ToString("o", CultureInfo.InvariantCulture) : Convert.ToString(boxed, CultureInfo.InvariantCulture);
			string old;
			if (!m_Data.TryGetValue(key, out old) || old != text)
			{
				m_Data[key] = text;
				SetDirty();
			}
		}

		/// <summary>
		/// The nested record under the key, made empty when there is none.
		/// </summary>
		public PersistentData GetPeristentDataValue(string key)
		{
			PersistentData data;
			if (!m_DataObjects.TryGetValue(key, out data))
			{
				data = new PersistentData();
				data.m_State = m_State;
				m_DataObjects[key] = data;
			}
			return data;
		}

		private void SetDirty()
		{
			if (m_State != null)
			{
				m_State.SetDirty();
			}
		}
	}
}
