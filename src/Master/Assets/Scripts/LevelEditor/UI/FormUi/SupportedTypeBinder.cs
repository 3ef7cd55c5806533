/*
 * Binds one member of an editor component's data object, found by reflection, to a prefab's UI
 * controls, so that edits in the form are written straight back into that data. Each public Bind
 * method first sets the label from SerializeInEditorAttribute. It then takes controls out of
 * uiComponents by slot position, clears their old listeners, attaches handlers that convert the
 * input and write it through ReflectionHelper.SetMemberValue, and finally shows the member's
 * current value. Attributes on the member choose the variant: a slider attribute gives a number a
 * slider plus a text field, a button attribute turns a bool into a button that calls a method, and
 * a direction attribute turns a Vector3 into two toggles. The caller must pick the Bind method
 * whose control layout matches the prefab.
 */
using UnityEngine; 
using UnityEngine.EventSystems; 
using UnityEngine.UI; 
using System;
using System.Reflection;
using System.Collections.Generic;
using C5;
using SOLVAZO.LevelEditor;

public class SupportedTypeBinder : BaseComponent
{
	/// <summary>
	/// Controls of the prefab, read by position: slot 0 is the input field, toggle, dropdown,
	/// button or menu, and later slots hold the slider or the extra vector fields. Binding with a
	/// prefab whose slots hold other control types makes the explicit casts throw.
	/// </summary>
	[SerializeField]
	private UIBehaviour[] uiComponents; 
	/// <summary>
	/// Label that SetName fills with the member's display name.
	/// </summary>
	[SerializeField]
	private Text text; 

	/// <summary> 
	/// Binds a number (int or float) from the model to the UI.
	/// Would prefer to write this binding based around "IConvertible" or "IComparable",
	/// but C# is poorly equipped for it  
	/// </summary> 
	public void BindNumber<TNumber>(EditorComponent component, MemberInfo member, Func<string, TNumber> parser)
	{
		SetName(member);

		// A slider attribute makes the member show as a slider with a text field; without one it
		// gets a plain input field.
		var attribute = member.GetCustomAttributes(typeof(LevelEditorSliderAttribute), true);
		if (attribute.Length > 0 && attribute[0] != null)
		{
			BindSlider(component, member, parser, attribute[0] as LevelEditorSliderAttribute);
		}
		else
		{
			BindInputField(component, member, parser);
		}
	}
		 
	public void BindString(EditorComponent component, MemberInfo member)
	{
		SetName(member);
		// Strings need no conversion, so the parser hands the typed text back unchanged.
		BindInputField(component, member, value => value);
	}

	public void BindLocalizableString(EditorComponent component, MemberInfo member)
	{
		SetName(member);

		// The current value is read through reflection and handed to the menu, which handles
		// editing from there.
		var data = ReflectionHelper.GetMemberValue<LocalizableString>(member, component.Data);
		((LocalizableStringMenu)uiComponents[0]).Bind(ref data, null); 
	}

	public void BindTutorialPage(EditorComponent component, MemberInfo member)
	{
		SetName(member);

		var data = ReflectionHelper.GetMemberValue<List<TutorialSettings.Page>>(member, component.Data);
		((TutorialPageMenu)uiComponents[0]).Bind(ref data);
	}

	public void BindBool(EditorComponent component, MemberInfo member)
	{
		SetName(member);

		// A button attribute shows the bool as a button that runs a method instead of a toggle.
		var attribute = member.GetCustomAttributes(typeof(LevelEditorButtonAttribute), true);
		if (attribute.Length > 0 && attribute[0] != null)
		{
			BindButton(component, attribute[0] as LevelEditorButtonAttribute);
		}
		else
		{
			BindToggle(component, member);
		}
	}

	public void BindRangeField(EditorComponent component, MemberInfo member)
	{
		SetName(member);

		var input1 = (InputField)uiComponents[0]; 
		var input2 = (InputField)uiComponents[1]; 
		// Listeners are cleared before new ones are added, so a reused prefab does not keep
		// handlers that still write to a previously bound component.
		input1.onEndEdit.RemoveAllListeners(); 
		input1.onEndEdit.AddListener((value) => 
		{
			float cast; 
			// Text that float.TryParse rejects is ignored, so the member keeps its old value while
			// the field still shows the typed text.
			if(float.TryParse(value, out cast))
			{ 
				// The whole value is read again at edit time, so a change made through the other
				// field since binding is kept when this bound is written back.
				var range = ReflectionHelper.GetMemberValue<Range>(member, component.Data); 
				range.MinValue = cast; 
				ReflectionHelper.SetMemberValue(member, component.Data, range); 
			} 
		}); 
		input2.onEndEdit.RemoveAllListeners(); 
		input2.onEndEdit.AddListener((value) => 
		{
			float cast; 
			if(float.TryParse(value, out cast))
			{ 
				var range = ReflectionHelper.GetMemberValue<Range>(member, component.Data); 
				range.MaxValue = cast; 
				ReflectionHelper.SetMemberValue(member, component.Data, range); 
			} 
		}); 

		// Fields are filled after the listeners are attached; setting text does not raise
		// onEndEdit, so this only displays the value.
		var val = ReflectionHelper.GetMemberValue<Range>(member, component.Data); 
		input1.text = val.MinValue.ToString();
		input2.text = val.MaxValue.ToString();
	}

	public void BindVector2Field(EditorComponent component, MemberInfo member)
	{
		SetName(member);

		var input1 = (InputField)uiComponents[0]; 
		var input2 = (InputField)uiComponents[1]; 
		input1.onEndEdit.RemoveAllListeners(); 
		input1.onEndEdit.AddListener((value) => 
		{
			float cast; 
			if(float.TryParse(value, out cast))
			{ 
				// Vector2 is a struct, so the changed copy has to be written back with
				// SetMemberValue for the edit to reach the data.
				var vector = ReflectionHelper.GetMemberValue<Vector2>(member, component.Data); 
				vector.x = cast; 
				ReflectionHelper.SetMemberValue(member, component.Data, vector); 
			} 
		}); 
		input2.onEndEdit.RemoveAllListeners(); 
		input2.onEndEdit.AddListener((value) => 
		{
			float cast; 
			if(float.TryParse(value, out cast))
			{ 
				var vector = ReflectionHelper.GetMemberValue<Vector2>(member, component.Data); 
				vector.y = cast; 
				ReflectionHelper.SetMemberValue(member, component.Data, vector); 
			} 
		}); 

		var val = ReflectionHelper.GetMemberValue<Vector2>(member, component.Data); 
		input1.text = val.x.ToString();
		input2.text = val.y.ToString();
	}

	public void BindVector3Field(EditorComponent component, MemberInfo member)
	{
		SetName(member);

		// A direction attribute shows the Vector3 as two toggles instead of three number fields.
		var attribute = member.GetCustomAttributes(typeof(LevelEditorDirectionAttribute), true); 
		if (attribute.Length > 0 && attribute[0] != null)
		{ 
			BindDirection(component, member); 
		} 
		else 
		{ 
			var input1 = (InputField)uiComponents[0]; 
			var input2 = (InputField)uiComponents[1]; 
			var input3 = (InputField)uiComponents[2]; 
			input1.onEndEdit.RemoveAllListeners(); 
			input1.onEndEdit.AddListener((value) => 
			{
				float cast; 
				if(float.TryParse(value, out cast))
				{ 
					var vector = ReflectionHelper.GetMemberValue<Vector3>(member, component.Data); 
					vector.x = cast; 
					ReflectionHelper.SetMemberValue(member, component.Data, vector); 
				} 
			}); 
			input2.onEndEdit.RemoveAllListeners(); 
			input2.onEndEdit.AddListener((value) => 
			{
				float cast; 
				if(float.TryParse(value, out cast))
				{ 
					var vector = ReflectionHelper.GetMemberValue<Vector3>(member, component.Data); 
					vector.y = cast; 
					ReflectionHelper.SetMemberValue(member, component.Data, vector); 
				} 
			}); 
			input3.onEndEdit.RemoveAllListeners(); 
			input3.onEndEdit.AddListener((value) => 
			{
				float cast; 
				if(float.TryParse(value, out cast))
				{ 
					var vector = ReflectionHelper.GetMemberValue<Vector3>(member, component.Data); 
					vector.z = cast; 
					ReflectionHelper.SetMemberValue(member, component.Data, vector); 
				} 
			});
			var val = ReflectionHelper.GetMemberValue<Vector3>(member, component.Data); 
			input1.text = val.x.ToString();
			input2.text = val.y.ToString();
			input3.text = val.z.ToString();
		}
	}

	public void BindVector4Field(EditorComponent component, MemberInfo member)
	{
		SetName(member);

		// Same pattern as the smaller vectors, with one field per component, x to w.
		var input1 = (InputField)uiComponents[0]; 
		var input2 = (InputField)uiComponents[1]; 
		var input3 = (InputField)uiComponents[2]; 
		var input4 = (InputField)uiComponents[3]; 
		input1.onEndEdit.RemoveAllListeners(); 
		input1.onEndEdit.AddListener((value) => 
		{
			float cast; 
			if(float.TryParse(value, out cast))
			{ 
				var vector = ReflectionHelper.GetMemberValue<Vector4>(member, component.Data); 
				vector.x = cast; 
				ReflectionHelper.SetMemberValue(member, component.Data, vector); 
			} 
		}); 
		input2.onEndEdit.RemoveAllListeners(); 
		input2.onEndEdit.AddListener((value) => 
		{
			float cast; 
			if(float.TryParse(value, out cast))
			{ 
				var vector = ReflectionHelper.GetMemberValue<Vector4>(member, component.Data); 
				vector.y = cast; 
				ReflectionHelper.SetMemberValue(member, component.Data, vector); 
			} 
		});  
		input3.onEndEdit.RemoveAllListeners(); 
		input3.onEndEdit.AddListener((value) => 
		{
			float cast; 
			if(float.TryParse(value, out cast))
			{ 
				var vector = ReflectionHelper.GetMemberValue<Vector4>(member, component.Data); 
				vector.z = cast; 
				ReflectionHelper.SetMemberValue(member, component.Data, vector); 
			} 
		}); 
		input4.onEndEdit.RemoveAllListeners(); 
		input4.onEndEdit.AddListener((value) => 
		{
			float cast; 
			if(float.TryParse(value, out cast))
			{ 
				var vector = ReflectionHelper.GetMemberValue<Vector4>(member, component.Data); 
				vector.w = cast; 
				ReflectionHelper.SetMemberValue(member, component.Data, vector); 
			} 
		});

		var val = ReflectionHelper.GetMemberValue<Vector4>(member, component.Data); 
		input1.text = val.x.ToString();
		input2.text = val.y.ToString();
		input3.text = val.z.ToString();
		input4.text = val.w.ToString();
	}

	public void BindLevelField(EditorComponent component, MemberInfo member)
	{
		SetName(member);

		var dropdown = (Dropdown)uiComponents[0]; 
		dropdown.onValueChanged.RemoveAllListeners(); 
		dropdown.onValueChanged.AddListener(delegate 
		{
			// The level is looked up by the text of the selected option, so the option text must
			// match a level name exactly.
			var level = LevelManager.GetLevelByName(dropdown.options[dropdown.value].text); 
			ReflectionHelper.SetMemberValue(member, component.Data, level); 
		}); 

		var levels = LevelManager.GetLevelNames(); 
		// Options are added in the order GetLevelNames returns, so a dropdown index matches the
		// same index in levels.
		foreach(var level in levels)
		{
			dropdown.options.Add(new Dropdown.OptionData(level));
		}

		var val = ReflectionHelper.GetMemberValue<Level>(member, component.Data); 
		if(val != null)
		{
			// The stored level is selected by finding its name in that same list.
			dropdown.value = levels.IndexOf(val.Name);
		}
		dropdown.RefreshShownValue();
	}

	public void BindEnumField(EditorComponent component, MemberInfo member)
	{ 
		SetName(member);

		var dropdown = (Dropdown)uiComponents[0];
		var enumType = ReflectionHelper.GetMemberType(member);
		// Flags enums are stored as one bit per option instead of as the option index.
		var isFlags = enumType.GetCustomAttributes(typeof(FlagsAttribute), false).Length > 0; 

		dropdown.onValueChanged.RemoveAllListeners(); 
		dropdown.onValueChanged.AddListener(delegate 
		{
			var flags = ReflectionHelper.GetMemberType(member).GetCustomAttributes(typeof(FlagsAttribute), false).Length > 0;
			// For a flags enum option index 3 is stored as 1 << 3 = 8; for a plain enum index 3 is
			// stored as 3.
			ReflectionHelper.SetMemberValue(member, component.Data, flags ? 1 << dropdown.value : dropdown.value);
		}); 

		// Options follow Enum.GetNames order, so a plain enum's stored int is used directly as the
		// option index.
		foreach(var value in Enum.GetNames(enumType))
		{
			dropdown.options.Add(new Dropdown.OptionData(value));
		}
		
		var val = ReflectionHelper.GetMemberValue<int>(member, component.Data); 
		// Reverses the write above: a stored 8 in a flags enum gives log2(8) = 3, selecting option
		// 3.
		dropdown.value = isFlags ? (int) Mathf.Log(val, 2) : val;
		dropdown.RefreshShownValue();
	}

	/// <summary> 
	/// Some static values are stored in a list as strings instead of enums. 
	/// This binds those lists 
	/// </summary> 
	public void BindIndexListField(EditorComponent component, MemberInfo member, IList<string> stringList)
	{
		SetName(member);

		var dropdown = (Dropdown)uiComponents[0];
		dropdown.onValueChanged.RemoveAllListeners();
		dropdown.onValueChanged.AddListener(delegate 
		{
			// Only the selected index is stored, so the meaning of the saved value depends on the
			// order of stringList.
			ReflectionHelper.SetMemberValue(member, component.Data, dropdown.value);
		});

		foreach(var value in stringList)
		{
			dropdown.options.Add(new Dropdown.OptionData(value));
		}

		var val = ReflectionHelper.GetMemberValue<int>(member, component.Data); 
		dropdown.value = val;
		dropdown.RefreshShownValue();
	} 

	public void BindStringListField(EditorComponent component, MemberInfo member, IList<string> stringList)
	{
		SetName(member);

		var dropdown = (Dropdown)uiComponents[0];
		dropdown.onValueChanged.RemoveAllListeners();
		dropdown.onValueChanged.AddListener(delegate 
		{
			// Stores the option text itself, unlike BindIndexListField, which stores the index.
			ReflectionHelper.SetMemberValue(member, component.Data, dropdown.options[dropdown.value].text);
		});

		foreach(var value in stringList)
		{
			dropdown.options.Add(new Dropdown.OptionData(value));
		}

		var val = ReflectionHelper.GetMemberValue<string>(member, component.Data); 
		// The stored string is shown by finding its position in stringList.
		dropdown.value = stringList.IndexOf(val); 
		dropdown.RefreshShownValue();
	}

	private void SetName(MemberInfo member)
	{
		// Every bound member must carry SerializeInEditorAttribute, because taking [0] of an empty
		// result throws. A null or empty Name falls back to the member's own name.
		var attribute = member.GetCustomAttributes(typeof(SerializeInEditorAttribute), true)[0] as SerializeInEditorAttribute;
		text.text = attribute.Name.IsNullOrEmpty() ? member.Name : attribute.Name;
	}

	#region Binding Functions
	private void BindInputField<TType>(EditorComponent component, MemberInfo member, Func<string, TType> parser)
	{ 
		var inputField = (InputField)uiComponents[0]; 
		inputField.onEndEdit.RemoveAllListeners(); 
		inputField.onEndEdit.AddListener((value) => 
		{
			// Conversion is left wholly to the supplied parser; nothing here checks the text
			// first.
			ReflectionHelper.SetMemberValue(member, component.Data, parser(value));
		}); 
		var val = ReflectionHelper.GetMemberValue<TType>(member, component.Data); 
		// Keeps reference types such as string from printing a null; value types always pass.
		if(val != null)
		{ 
			inputField.text = val.ToString(); 
		} 
	}

	private void BindSlider<TType>(EditorComponent component, MemberInfo member, Func<string, TType> parser, LevelEditorSliderAttribute sliderAttribute)
	{ 
		var inputField = (InputField)uiComponents[0];
		var slider = (Slider)uiComponents[1];  
		inputField.onEndEdit.RemoveAllListeners(); 
		inputField.onEndEdit.AddListener((value) => 
		{
			ReflectionHelper.SetMemberValue(member, component.Data, parser(value));
		}); 

		// Range and direction come from the member's attribute.
		slider.minValue = sliderAttribute.Min; 
		slider.maxValue = sliderAttribute.Max; 
		slider.SetDirection(sliderAttribute.Direction, true); 
		slider.onValueChanged.RemoveAllListeners(); 
		slider.onValueChanged.AddListener(value =>
		{ 
			// The slider writes its float directly, without the parser, and mirrors it in the text
			// field to two decimals.
			ReflectionHelper.SetMemberValue(member, component.Data, value);
			inputField.text = value.ToString("0.00"); 
		}); 
		// Convert.ToSingle lets int and float members both drive the slider, e.g. an int 3 becomes
		// 3.0 and is shown as "3.00".
		slider.value = Convert.ToSingle(ReflectionHelper.GetMemberValue<TType>(member, component.Data)); 
		inputField.text = slider.value.ToString("0.00"); 
	}

	private void BindToggle(EditorComponent component, MemberInfo member)
	{ 
		var toggle = (Toggle)uiComponents[0]; 
		toggle.onValueChanged.RemoveAllListeners(); 
		toggle.onValueChanged.AddListener(boolean => 
		{
			ReflectionHelper.SetMemberValue(member, component.Data, boolean);
		}); 
		// Shows the current bool on the toggle.
		toggle.isOn = ReflectionHelper.GetMemberValue<bool>(member, component.Data); 
	}

	private void BindButton(EditorComponent component, LevelEditorButtonAttribute buttonAttribute)
	{ 
		var button = (Button)uiComponents[0]; 
		button.onClick.RemoveAllListeners(); 
		button.onClick.AddListener(() =>
		{ 
			// The target method is looked up from the attribute at each click and called on the
			// data object with no arguments.
			var methodInfo = buttonAttribute.GetMethodInfo(component);
			methodInfo.Invoke(component.Data, null);
		}); 
	}

	public void BindDirection(EditorComponent component, MemberInfo member)
	{
		SetName(member);

		var toggle1 = (Toggle)uiComponents[0]; 
		var toggle2 = (Toggle)uiComponents[1]; 

		toggle1.onValueChanged.RemoveAllListeners(); 
		// With toggle1 on the member becomes Vector3.back, and with it off it becomes
		// Vector3.forward; toggle2 gets no listener, so only toggle1 writes to the member.
		toggle1.onValueChanged.AddListener(value => 
		{
			ReflectionHelper.SetMemberValue(member, component.Data, value ? Vector3.back : Vector3.forward); 
		}); 

		toggle2.onValueChanged.RemoveAllListeners(); 
		// A stored forward turns toggle2 on. Any other value turns toggle1 on, and because
		// toggle1's listener is already attached, that can write Vector3.back; e.g. a stored
		// (0,1,0) becomes back if toggle1's state changes.
		if(ReflectionHelper.GetMemberValue<Vector3>(member, component.Data) == Vector3.forward)
		{ 
			toggle2.isOn = true; 
			return; 
		} 
		toggle1.isOn = true; 
	}
	#endregion
}
