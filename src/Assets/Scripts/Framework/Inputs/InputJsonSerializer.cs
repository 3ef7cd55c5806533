/*
 * Keeps input bindings in a dictionary keyed by context, action and slot index and writes it to
 * "Inputs.sav" in the save data folder through SettingsFile. Initialize must run first, since it
 * creates the file handle and resets the dictionary.
 */
using Framework.Inputs;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Newtonsoft.Json.Converters;

namespace Assets.Scripts.Framework.Inputs
{
	public class InputJsonSerializer : IInputSerializer
	{
		public class ConverterContractResolver : DefaultContractResolver
		{
			public static readonly ConverterContractResolver Instance = new ConverterContractResolver();

			protected override JsonContract CreateContract(System.Type objectType)
			{
				JsonContract contract = base.CreateContract(objectType);

				if (objectType == typeof(System.DateTime) || objectType == typeof(System.DateTimeOffset))
				{
					contract.Converter = new JavaScriptDateTimeConverter();
				}
				return contract;
			}
		}

		private static readonly StringBuilder idBuilder = new StringBuilder();

		private SettingsFile file;
		private Dictionary<string, BaseInput> savedInputs;

		public void Initialize()
		{
			// Auto type names write a $type for derived inputs such as KeyboardInput, so they load
			// back as the right class; Objects reference handling writes a shared input once and
			// refers to it by $id.
			JsonSerializerSettings settings = new JsonSerializerSettings
			{
				ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
				PreserveReferencesHandling = PreserveReferencesHandling.Objects,
				TypeNameHandling = TypeNameHandling.Auto
			};
			file = new SettingsFile(FileHelper.SaveDataPath, "Inputs.sav", settings);
			savedInputs = new System.Collections.Generic.Dictionary<string, BaseInput>();
		}

		public void SetInput(string contextName, string actionName, int index, BaseInput input)
		{
			string newId = GetId(contextName, actionName, index);
			// Add throws on a repeated id, so each slot can be set once between Initialize calls.
			savedInputs.Add(newId, input);
		}

		public BaseInput GetInput(string contextName, string actionName, int index)
		{
			string id = GetId(contextName, actionName, index);
			if (savedInputs.ContainsKey(id))
			{
				return savedInputs[id];
			}
			return null;
		}

		public void SaveToFile()
		{
			file.Save(savedInputs);
		}

		public bool LoadFromFile()
		{
			// Returns true only when a file exists and yields a dictionary; otherwise the entries
			// already held are kept.
			var data = file.Exists() ? file.Load<Dictionary<string, BaseInput>>() : null;
			if (data != null)
			{
				savedInputs = data;
				return true;
			}
			else if (savedInputs == null)
			{
				savedInputs = new Dictionary<string, BaseInput>();
			}
			return false;
		}

		private string GetId(string contextName, string actionName, int index)
		{
			idBuilder.Length = 0;
			// For example "Game", "Jump", 1 gives "Game,Jump,1".
			return idBuilder.Append(contextName).Append(',').Append(actionName).Append(',').Append(index).ToString();
		}
	}
}
