using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using C5;
using UnityEngine;

/// <summary>
/// Helper for displaying fields in GUI.Layout.
/// </summary>
public static class UiHelper {


    /// <summary>
    /// GUISkin for the static GUI.
    /// </summary>
    public static readonly GUISkin Skin = Resources.Load<GUISkin>("GuiSkins/LevelEditorSkin");

    /// <summary>
    /// Current value of the focused field.
    /// Will be assigned to the field if id not changed.
    /// </summary>
    private static string currentFocusValue = null;

    /// <summary>
    /// Id of the previous focused field.
    /// </summary>
    private static string previousFocusId   = null;

	/// <summary>
	/// Default zoom of the level editor camera at start.
	/// </summary>
	public static float DefaultZoom = 3;

    private static readonly Dictionary<string, ComboBoxGui> comboBoxes   = new Dictionary<string, ComboBoxGui>();
	private static readonly Dictionary<string, float> floatSliders = new Dictionary<string, float>();
	private static readonly Dictionary<string, string> controlIds = new Dictionary<string, string>();


	static UiHelper()
	{
		SceneLoader.OnLoadScene += Reset;
	}


	private static void Reset()
	{
		ClearFocus();
		comboBoxes.Clear();
		controlIds.Clear();
		floatSliders.Clear();
		levelNames = null;
	}	


	public static void LineSeparator()
	{
		var lastRect = GUILayoutUtility.GetLastRect();
		lastRect.width = Screen.width;
		lastRect.height = 1;
		lastRect.x = -1;
		lastRect.y += 5;

		GUI.Box(lastRect, "");
	}


	/// <summary>
	/// Clears the focus on GUI fields.
	/// </summary>
	public static void ClearFocus()
	{
		GUI.FocusControl(null);
		currentFocusValue = string.Empty;
		previousFocusId = string.Empty;
	}


	private delegate bool Validate<T>(string input, out T result);

	/// <summary>
	/// Shows a focus sensitive field when id is set and focused,
	/// else shows the normal field.
	/// </summary>
	/// <typeparam name="T">Type of field to display.</typeparam>
	/// <param name="field">Field to display.</param>
	/// <param name="id">Id of the field to focus.</param>
	/// <returns>The unchanged or changed value of field.</returns>
	private static T FocusedField<T>(T field, string id, int width, int maxWidth, bool editor, Validate<T> validate, Action focusLost = null)
	{
		maxWidth = maxWidth > 0 ? maxWidth : Screen.width;
		string controlName;
		if (editor)
		{
			controlName = id;
		}
		else
		{
			if (!controlIds.ContainsKey(id))
			{
				controlIds[id] = GUIUtility.GetControlID(FocusType.Keyboard).ToString(); 
			}
			controlName = controlIds[id];
		}

		GUI.SetNextControlName(controlName);

		var returnValue = field;

		if (GUI.GetNameOfFocusedControl() == controlName)
		{
			if (controlName != previousFocusId)
			{
				currentFocusValue = field.ToString();
				SetCaretToEnd();
			}

			if (editor)
			{
				currentFocusValue = GUILayout.TextField(currentFocusValue, GUILayout.MinWidth(width));
			}
			else
			{
				currentFocusValue = GUILayout.TextField(currentFocusValue, GUILayout.Width(width), GUILayout.MaxWidth(maxWidth));
			}

			if (Event.current.isKey && Event.current.keyCode == KeyCode.Return)
			{
				if (!validate(currentFocusValue, out returnValue))
				{
					returnValue = field;
				}
				GUI.FocusControl(null);
				if (focusLost != null)
				{
					focusLost();
				}
			}
			previousFocusId = controlName;
		}
		else
		{
			if (previousFocusId == controlName)
			{
				if (!validate(currentFocusValue, out returnValue))
				{
					returnValue = field;
				}
				previousFocusId = null;
				currentFocusValue = returnValue.ToString();
				SetCaretToEnd();
				field = returnValue;
			}

			string inputString;
			if (editor)
			{
				inputString = GUILayout.TextField(field.ToString(), GUILayout.MinWidth(width), GUILayout.MaxWidth(maxWidth));
			}
			else
			{
				inputString = GUILayout.TextField(field.ToString(), GUILayout.MinWidth(width), GUILayout.MaxWidth(maxWidth));
			}

			if (!validate(inputString, out returnValue))
			{
				returnValue = field;
			}
		}



		return returnValue;
	}


	/// <summary>
	/// Sets the caret to ending of focused text editor.
	/// </summary>
	private static void SetCaretToEnd()
	{
		var textEdit = (TextEditor)GUIUtility.GetStateObject(typeof(TextEditor), GUIUtility.keyboardControl);
		if (currentFocusValue != null)
		{
			textEdit.selectIndex = int.MaxValue;
			textEdit.cursorIndex = int.MaxValue;
		}
	}


	public static void HorizontalCenter(Action action, params GUILayoutOption[] options)
	{
		if (action != null)
		{
			GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			action();
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
		}
	}


	/// <summary>
	/// Layouts a horizontal part - convenience method.
	/// </summary>
	/// <param name="action">Action with fields and or options for the GUILayout.</param>
	public static void Horizontal(Action action, params GUILayoutOption[] options)
	{
		if (action != null)
		{
			GUILayout.BeginHorizontal();
			action();
			GUILayout.EndHorizontal();
		}
	}




	/// <summary>
	/// Displays a titled text area.
	/// </summary>
	/// <param name="content">Text to edit.</param>
	/// <param name="title">Title of the text area.</param>
	/// <returns>Value of the text.</returns>
	public static string TextArea(string content, string title)
	{
		var result = "";
		if (content == null) content = "";
		DrawField(title, () =>
		{
			result = GUILayout.TextArea(content);
		});

		return result;
	}


	/// <summary>
	/// Displays four float fields to edit a vector.
	/// </summary>
	/// <param name="field">Vector to edit.</param>
	/// <param name="title">Title of the vector.</param>
	/// <param name="id">Id of the vector.</param>
	/// <returns>Value of the vector.</returns>
	public static Vector4 DrawVect4Field(Vector4 field, string title, string id)
	{
		DrawField(title, () =>
		{
			GUILayout.BeginHorizontal();
			field.x = DrawFloatField(field.x, "x ", id + ".x", 15);
			field.y = DrawFloatField(field.y, "y ", id + ".y", 15);
			field.z = DrawFloatField(field.z, "z ", id + ".z", 15);
			field.w = DrawFloatField(field.w, "w ", id + ".w", 15);
			GUILayout.EndHorizontal();
		}, 150);

		return field;
	}


	/// <summary>
	/// Displays three float fields to edit a vector.
	/// </summary>
	/// <param name="field">Vector to edit.</param>
	/// <param name="title">Title of the vector.</param>
	/// <param name="id">Id of the vector.</param>
	/// <returns>Value of the vector.</returns>
	public static Vector3 DrawVect3Field(Vector3 field, string title, string id)
	{
		DrawField(title, () =>
		{
			GUILayout.BeginHorizontal();
			field.x = DrawFloatField(field.x, "x ", id + ".x", 15);
			field.y = DrawFloatField(field.y, "y ", id + ".y", 15);
			field.z = DrawFloatField(field.z, "z ", id + ".z", 15);
			GUILayout.EndHorizontal();
		}, 150);

		return field;
	}


	/// <summary>
	/// Displays two float fields to edit a vector.
	/// </summary>
	/// <param name="field">Vector to edit.</param>
	/// <param name="title">Title of the vector.</param>
	/// <param name="id">Id of the vector.</param>
	/// <returns>Value of the vector.</returns>
	public static Vector2 DrawVect2Field(Vector2 field, string title, string id)
	{
		DrawField(title, () =>
		{
			GUILayout.BeginHorizontal();
			field.x = DrawFloatField(field.x, "x ", id + ".x", 15);
			field.y = DrawFloatField(field.y, "y ", id + ".y", 15);
			GUILayout.EndHorizontal();
		}, 150);

		return field;
	}


	/// <summary>
	/// Displays two float fields to edit the minimum and maximum of a range.
	/// </summary>
	/// <param name="field">Range to edit.</param>
	/// <param name="title">Title of the range.</param>
	/// <param name="id">Id of the range.</param>
	/// <returns>Value of the range.</returns>
	public static Range RangeField(Range field, string title, string id)
	{
		DrawField(title + " Min", () =>
		{
			GUILayout.BeginHorizontal();
			field.MinValue = FloatField(field.MinValue, id + ".min", 40, -1);
			field.MaxValue = FloatField(field.MaxValue, id + ".max", 40, -1);
			GUILayout.EndHorizontal();
		}, 150);

		return field;
	}


	/// <summary>
	/// Displays an int field.
	/// </summary>
	/// <param name="intField">Initial value of the int.</param>
	/// <param name="title">Title of the field.</param>
	/// <param name="id">Id of the field.</param>
	/// <returns>Value of the int.</returns>
	public static int DrawIntField(int intField, string title, string id)
	{
		var result = 0;
		DrawField(title, () =>
		{
            result = IntField(intField, id);
		},100, true);

		return result;
	}


	/// <summary>
	/// Displays a float field.
	/// </summary>
	/// <param name="floatField">Initial value of the float.</param>
	/// <param name="title">Title of the field.</param>
	/// <param name="id">Id of the field.</param>
	/// <returns>Value of the float.</returns>
	public static float DrawFloatField(float floatField, string title, string id, float minWidth = 100)
	{
		var result = 0f; 
		DrawField(title, () =>
		{
			result = FloatField(floatField, id);
		}, minWidth, true);

		return result;
	}


	/// <summary>
	/// Displays a boolean field.
	/// </summary>
	/// <param name="value">Value to edit.</param>
	/// <param name="title">Title of the field.</param>
	/// <returns>Value of the bool.</returns>
	public static bool DrawBoolField(bool value, string title)
	{
		var result = false;
		DrawField(title, () =>
		{
			result = GUILayout.Toggle(value, "");
		}, 100, true);

		return result;
	}


	/// <summary>
	/// Displays a text field which only accepts integers.
	/// </summary>
	/// <param name="value">Value to edit - passed reference is modified when value changes.</param>
	/// <param name="id">Id of the field - used to focus the field.</param>
	/// <param name="width">Minimal width of field.</param>
	/// <param name="maxWidth">Maximal width of field.</param>
	public static void IntField(
	    ref int value,
	    string id,
	    int width = 40,
	    int maxWidth = -1
	         )
    {

        value = FocusedField(value, id, width, maxWidth, false,
            (string input, out int result) => {
                return int.TryParse(Regex.Replace(input, "[^-0-9 ]", ""), out result);
            }
        );
	}


    /// <summary>
    /// Displays a text field which accepts any text.
    /// </summary>
    /// <param name="value">Value which should be in the field.</param>
    /// <param name="id">Id of the field - used to focus the field.</param>
    /// <param name="width">Minimal width of field.</param>
    /// <param name="maxWidth">Maximal width of field.</param>
    /// <param name="changed">Changed indicator.</param>
    /// <param name="editor">Indicator for the Unity editor style.</param>
    public static string FocusedTextField(
        string value,
        string id,
        out bool changed,
        bool editor = false,
        int width = 40,
        int maxWidth = -1,
        Action focusLost = null
    )
    {
        var oldValue = value;
        var returnValue = FocusedField(value, id, width, maxWidth, editor,
            (string input, out string result) => {
                result = input;
                return true;
            }, focusLost
        );

        changed = oldValue != returnValue;

        return returnValue;
    }


    /// <summary>
    /// Displays a text field which only accepts integers.
    /// </summary>
    /// <param name="value">Value to edit.</param>
    /// <param name="id">Id of the field - used to focus the field.</param>
    /// <param name="width">Minimal width of field.</param>
    /// <param name="maxWidth">Maximal width of field.</param>
    /// <returns>Changed value.</returns>
    public static int IntField(
        int value,
        string id,
        int width = 40,
        int maxWidth = -1
    )
    {

        return FocusedField(value, id, width, maxWidth, false,
            (string input, out int result) => {
                return int.TryParse(Regex.Replace(input, "[^-0-9 ]", ""), out result);
            }
        );
    }



    /// <summary>
    /// Displays a text field which only accepts floats.
    /// </summary>
    /// <param name="value">Value to edit - passed reference is modified when value changes.</param>
    /// <param name="id">Id of the field.</param>
    /// <param name="width">Minimal width of field.</param>
    /// <param name="maxWidth">Maximal width of field.</param>
    public static void FloatField(ref float value, string id, int width = 40, int maxWidth = -1)
	{
		value = FocusedField(value, id, width, maxWidth, false,
			(string input, out float result) => {
				return float.TryParse(input, out result);
			}
		);
	}


	/// <summary>
	/// Displays a text field which only accepts floats.
	/// </summary>
	/// <param name="value">Value to edit.</param>
	/// <param name="id">Id of the field.</param>
	/// <param name="width">Minimal width of field.</param>
	/// <param name="maxWidth">Maximal width of field.</param>
	/// <returns>Changed value.</returns>
	public static float FloatField(float value, string id, int width = 40, int maxWidth = -1)
	{
		return FocusedField(value, id, width, maxWidth, false,
			(string input, out float result) => {
				return float.TryParse(input, out result);
			}
		);
	}


	/// <summary>
	/// Displays a dictionary.
	/// </summary>
	/// <param name="dictField">Dictionary to edit.</param>
	/// <param name="title">Title of dictionary.</param>
	/// <param name="id">Id of the field.</param>
	public static void Dictionary<K, V>(Dictionary<K, V> dictField, string title, string id)
		where V : IConvertible
	{
		GUILayout.Label(title);
		foreach (var key in new List<K>(dictField.Keys))
		{
			var field = dictField[key];

			if (typeof(V) == typeof(bool))
			{
				field = (V)(object)DrawBoolField((bool)(object)field, key.ToString());
			}
			else if (typeof(V) == typeof(string))
			{
				field = (V)(object)TextArea((string)(object)field, key.ToString());
			}
			else if (typeof(V) == typeof(int))
			{
				field = (V)(object)DrawIntField((int)(object)field, key.ToString(), id + "." + key);
			}
			else if (typeof(V) == typeof(float))
			{
                field = (V)(object)DrawFloatField((float)(object)field, key.ToString(), id + "." + key);
			}

			dictField[key] = field;
		}
	}


	public static void DrawField(string title, Action field, float minWidth = 0, bool inline = false)
	{
		if (inline) GUILayout.BeginHorizontal();
		GUILayout.Label(title, GUILayout.Width(minWidth));
		if (field != null)
		{
			field();
		}
		if (inline)
		{
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
		}
	}


    /// <summary>
    /// Calculates the GUI scalefactor for the current camera zoom.
    /// </summary>
    /// <returns>Value between 0 and 1, depending on current camera zoom.</returns>
    public static float CalculateGuiScale()
    {
        if (Camera.main != null)
        {
            return Mathf.Clamp01(DefaultZoom / Camera.main.orthographicSize);
        }

        return 1;
    }


	/// <summary>
	/// Displays an enumeration - replacement for GUILayout.SelectionGrid because it does not work with all enums.
	/// </summary>
	/// <param name="enumType">Type of the enumeration to display.</param>
	/// <param name="value">Value of the current enumeration.</param>
	/// <param name="title">Title of the enumeration.</param>
	/// <param name="labelWidth">Width of the title.</param>
	/// <param name="width">Width of the field.</param>
	/// <param name="maxWidth">Maximal width of the field.</param>
	/// <param name="columnCount">Count of columns.</param>
	/// <returns>Value of the enumeration.</returns>
	public static int EnumList(Type enumType, int value, string title, int labelWidth = 60, int width = 150, int maxWidth = -1, int columnCount = -1)
	{
		var names = Enum.GetNames(enumType);
		var ids    = Enum.GetValues(enumType);

		if (columnCount < 0) columnCount = ids.Length;

		GUILayout.BeginHorizontal();
		if (!string.IsNullOrEmpty(title))
		{
			GUILayout.Label(title, GUILayout.Width(labelWidth));
		}

		var index = Array.IndexOf(ids, Enum.ToObject(enumType, value));
		maxWidth = maxWidth > 0 ? maxWidth : Screen.width;
		var result = GUILayout.SelectionGrid(index, names, columnCount, GUILayout.Width(width), GUILayout.MaxWidth(maxWidth));
		result = Mathf.Clamp(result, 0, ids.Length - 1);

		GUILayout.EndHorizontal();

		return (int)ids.GetValue(result);
	}


	/// <summary>
	/// Displays an enumeration - replacement for GUILayout.SelectionGrid because it does not work with all enums.
	/// </summary>
	/// <typeparam name="TEnum">Type of the enumeration to display.</typeparam>
	/// <param name="value">Value of the current enumeration.</param>
	/// <param name="title">Title of the enumeration.</param>
	/// <param name="labelWidth">Width of the title.</param>
	/// <param name="width">Width of the field.</param>
	/// <param name="maxWidth">Maximal width of the field.</param>
	/// <param name="columnCount">Count of columns.</param>
	/// <returns>Value of the enumeration.</returns>
	public static TEnum EnumList<TEnum>(TEnum value, string title, int labelWidth = 60, int width = 150, int maxWidth = -1, int columnCount = -1, string emptyValueName = null, params TEnum[] ignoredValues)
		where TEnum : struct
	{
		var type = typeof(TEnum);

		if (!typeof(TEnum).IsEnum)
		{
			throw new InvalidOperationException("Generic type argument is not a System.Enum");
		}

		return (TEnum)(object)EnumList(type, (int)(object)value, title, labelWidth, width, maxWidth, columnCount);
	}


	public static float FloatSlider(float value, string title, float min, float max, string id, float roundValue = 0, int labelWidth = 60, int width = 30, int maxWidth = -1)
	{
		roundValue = Mathf.Abs(roundValue);

		GUILayout.BeginHorizontal();
		GUILayout.Label(title, GUILayout.Width(labelWidth));
		FloatField(ref value, id, 40, 40);
		maxWidth = maxWidth > 0 ? maxWidth : Screen.width;
		value = GUILayout.HorizontalSlider(value, min, max, GUILayout.Width(width), GUILayout.MaxWidth(maxWidth));
		var lastValue = 0f;
		if (floatSliders.ContainsKey(id))
			lastValue = floatSliders[id];
		else
			floatSliders.Add(id, lastValue);
 		if (roundValue > 0 && GUI.changed && !lastValue.Equals(value))
 		{
			var middle = value;
			if (lastValue < middle)
			{
				lastValue = MathHelper.CeilTo(value, roundValue);
			}
			else if (lastValue > middle)
			{
				lastValue = MathHelper.FloorTo(value, roundValue);
			}

			value = lastValue;
			floatSliders[id] = lastValue;
		}

		GUILayout.EndHorizontal();

		return value;
	}

	public static int IntSlider(int value, string title, int min, int max, string id, uint roundValue = 1, int labelWidth = 60, int width = 30, int maxWidth = -1)
	{
		return (int)FloatSlider(value, title, min, max, id, roundValue, labelWidth, width, maxWidth);
	}





	/// <summary>
	/// Displays a menu with named items.
	/// </summary>
	/// <param name="names">Item names</param>
	/// <param name="index">Index of selected item.</param>
	/// <param name="title">The title of the menu.</param>
	/// <param name="id">The id of the menu - used to find its state.</param>
	/// <param name="emptyValueName">An optional empty entry at top.</param>
	/// <returns>The selected item.</returns>
	public static int StaticListMenu(List<string> names,
		                       int index,
		                       string title,
		                       string id,
		                       string emptyValueName = null,
		                       bool sort = false,
		                       params string[] ignoredValues
	                          )
	{
		ComboBoxGui comboBox;
		if (!comboBoxes.ContainsKey(id))
		{
			var ignoreList = new List<string>();

			if (!string.IsNullOrEmpty(emptyValueName))
			{
				names.Insert(0, emptyValueName);
			}

			if (ignoredValues != null)
			{
				foreach (string ignored in ignoredValues)
				{
					ignoreList.Add(ignored);
				}
			}

            foreach (string ignored in ignoredValues)
            {
                names.Remove(ignored);
            }

			if (sort)
			{
				names.Sort();
			}

			comboBox = new ComboBoxGui(id, title, names, ignoreList);
			comboBoxes[id] = comboBox;
		}
		else
		{
			comboBox = comboBoxes[id];
		}

		return comboBox.Show(null, index);
	}


	/// <summary>
	/// Displays a menu with named items.
	/// </summary>
	/// <param name="index">Index of selected item.</param>
	/// <param name="title">The title of the menu.</param>
	/// <param name="id">The id of the menu - used to find its state.</param>
	/// <returns>The selected item.</returns>
	public static int ListMenu(List<string> names,
		                       int index,
		                       string title,
		                       string id,
		                       string emptyValueName = null
	                          )
	{
		ComboBoxGui comboBox;
		if (!comboBoxes.ContainsKey(id))
		{
			comboBox = new ComboBoxGui(id, title, names, new List<string>());
			comboBoxes[id] = comboBox;
		}
		else
		{
			comboBox = comboBoxes[id];
		}

		return comboBox.Show(null, names, index);
	}


	private static List<string> levelNames;

	public static void LevelListMenu(ref Level selectedLevel, string title, string id, string emptyValueName = null)
	{
		FillLevelNames();

		var names = levelNames;
		if (!string.IsNullOrEmpty(emptyValueName))
		{
			names = new List<string>(levelNames);
			names.Insert(0, emptyValueName);
		}

		var index = 0;
		// Verify the object
		if (selectedLevel != null)
		{
			selectedLevel = LevelManager.GetLevelById(selectedLevel.Id);
		}

		if (selectedLevel != null && names.Contains(selectedLevel.Name))
		{
			index = names.IndexOf(selectedLevel.Name);
		}

		index = StaticListMenu(names, index, title, id);
		selectedLevel = LevelManager.GetLevelByName(names[index]);
	}


	
	public static void LevelListMenu(ref ulong selectedLevelId, string title, string id, string emptyValueName = null)
	{
		var selectedLevel = LevelManager.GetLevelById(selectedLevelId);

		LevelListMenu(ref selectedLevel, title, id, emptyValueName);

		selectedLevelId = selectedLevel != null ? selectedLevel.Id : 0;
	}


	private static void FillLevelNames()
	{
		HashedArrayList<Level> levels = LevelManager.GetLevels();			
		if (levelNames == null)
		{
			levelNames = levels.Select(level => level.Name).ToList();
			levelNames.Sort();
		}
	}	

	/// <summary>
	/// Displays a menu with values from an enumeration.
	/// </summary>
	/// <param name="enumType">Type of the enumeration to display.</param>
	/// <param name="value">Current value of the enumeration.</param>
	/// <param name="title">Name of the enumeration.</param>
	/// <param name="id">The id of the menu - used to find its state.</param>
	/// <param name="emptyValueName">An optional empty entry at top.</param>
	/// <param name="forceUpdate">Update the cached comboboxes.</param>
	/// <returns>The selected item.</returns>
	public static int EnumMenu(Type enumType,
		                       int value,
		                       string title,
		                       string id,
		                       string emptyValueName = null,
							   bool  forceUpdate = false,
		                       params int[] ignoredValues
	                          )
	{
		var enumNames = Enum.GetNames(enumType);

		ComboBoxGui comboBox;
		if (!comboBoxes.ContainsKey(id) | forceUpdate)
		{
			var names = new List<string>();
			var ignoreList = new List<string>();

			if (ignoredValues != null)
			{
				foreach (int ignored in ignoredValues)
				{
					ignoreList.Add(Enum.GetName(enumType, ignored));
				}
			}

			if (!string.IsNullOrEmpty(emptyValueName))
			{
				names.Add(emptyValueName);
			}

			foreach (string enumName in enumNames)
			{
				names.Add(enumName);
			}

			comboBox = new ComboBoxGui(id, title, names, ignoreList);
			comboBoxes[id] = comboBox;
		}
		else
		{
			comboBox = comboBoxes[id];
		}

		var selected = emptyValueName;

		if (Enum.IsDefined(enumType, value))
		{
			selected = Enum.GetName(enumType, value);
		}

		var values = Enum.GetValues(enumType);
		var index = comboBox.Show(selected);

		if (index < 0)
		{
			index = 0;
		}

		if (string.IsNullOrEmpty(emptyValueName))
		{
			return (int)values.GetValue(index);
		}
		return index <= 0 ? 0 : (int)values.GetValue(index - 1);
	}


	/// <summary>
	/// Displays a menu with values from an enumeration.
	/// </summary>
	/// <typeparam name="TEnum">Type of the enumeration to display.</typeparam>
	/// <param name="value">Current value of the enumeration.</param>
	/// <param name="title">Name of the enumeration.</param>
	/// <param name="id">The id of the menu - used to find its state.</param>
	/// <param name="emptyValueName">An optional empty entry at top.</param>
	/// <param name="forceUpdate">Update the cached comboboxes.</param>
	/// <returns>The selected item.</returns>
	public static TEnum EnumMenu<TEnum>(TEnum value,
		                                string title,
		                                string id,
		                                string emptyValueName = null,
										bool forceUpdate = false,
		                                params TEnum[] ignoredValues
	                                   )
		where TEnum : struct
	{
		var type = typeof(TEnum);

		if (!typeof(TEnum).IsEnum)
		{
			throw new InvalidOperationException("Generic type argument is not a System.Enum");
		}

		var ignored = ignoredValues==null ? new int[0] : ignoredValues.Cast<int>().ToArray();
		return (TEnum)(object)EnumMenu(type, (int)(object)value, title, id, emptyValueName, forceUpdate, ignored);
	}


	/// <summary>
	/// Draws a localizable string meant for UI.
	/// </summary>
	/// <param name="text">The text structure which holds the content.</param>
	/// <param name="title">The title of the drawn field - e.g. 'Title'.</param>
	/// <param name="termCategorie">The category to get the terms from.</param>
	/// <param name="id">The id of the structure.</param>
	public static void DrawLocalizableString(LocalizableString text, string title, string termCategorie, string id)
	{
		GUILayout.BeginHorizontal();
		GUILayout.Label(title);

		text.Localize = GUILayout.Toggle(text.Localize, "Localize");

		GUILayout.EndHorizontal();
		if (!text.Localize)
		{
			text.Content = TextArea(text.Content, "Content");
		}
		else
		{
            List<string> terms = LanguageManager.Instance.GetTermsByCategory(termCategorie);
			int index = ArrayExtensions.ClampIndex(terms, terms.IndexOf(text.Key));

			var newIndex = ListMenu(terms, index, "Key", id + ".key");

			if (newIndex != index || text.Key.IsNullOrEmpty())
			{
				text.Key = terms[newIndex];
			}

			GUI.enabled = false;
			text.Content = TextArea(text.Content, "Preview");
			GUI.enabled = true;
		}
	}
}
