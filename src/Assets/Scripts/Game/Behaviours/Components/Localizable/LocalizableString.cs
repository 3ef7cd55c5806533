/*
 * Supplies text from the LanguageManager, looked up under "Category/Key" when Category is set or
 * under Key alone, or returns the stored content when Localize is false. Stored content is nulled
 * around JSON serialization while Localize is true.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;

public class LocalizableString {
	public string Category;
	public bool Localize = true;
	public string Key = "";

	[JsonProperty]
	private string content = "";

	[JsonIgnore]
	public string Content {
		get {
			if (Localize) {
				if (Category == null) {
					return ComponentSingleton<LanguageManager>.Instance.GetText(Key);
				}
				else {
					return ComponentSingleton<LanguageManager>.Instance.GetText(Category + "/" + Key);
				}
			}
			else {
				return content;
			}
		}

		set {
			content = value;
		}
	}

	[OnSerializing]
	private void OnSerializing(StreamingContext context) {
		CleanContent();
	}

	[OnDeserializing]
	private void OnDeserializing(StreamingContext context) {
		CleanContent();
	}

	private void CleanContent() {
		if (Localize) {
			content = null;
		}
	}
}
