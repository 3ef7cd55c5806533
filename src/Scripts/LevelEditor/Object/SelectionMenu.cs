/*
 * Builds and runs the inspector panel for the currently selected editor object. When
 * ObjectSelectionManager raises a selection, SelectObject wraps the GameObject in an
 * EditorGameObject. It then fills the common controls (identifier, move toggle, decor ordering)
 * and rebuilds the component list. For each editable member, a binder prefab is instantiated under
 * mainContainer and passed to a per-type delegate from the static Binders table. Component data
 * implementing IEditorUpdate is kept in componentsUpdate, ticked every LateUpdate and closed by
 * CloseUi. Quit tears the panel down and deselects; it runs on scene load, on a switch away from
 * the Select tool and after a delete.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace SOLVAZO.LevelEditor
{
    public class SelectionMenu : ComponentSingleton<SelectionMenu>
    {
        /// <summary>
        /// Maps a member's exact runtime type to the call that wires a binder to it. SetDefaultUi
        /// indexes this table with the member type itself, so any type that reaches that lookup
        /// needs its own entry here. The numeric parsers ignore the TryParse result, so text that
        /// fails to parse becomes 0.
        /// </summary>
        private static readonly Dictionary<Type, Action<SupportedTypeBinder, EditorComponent, MemberInfo>> Binders = 
            new Dictionary<Type, Action<SupportedTypeBinder, EditorComponent, MemberInfo>>()
            {
                { typeof(short), (binder, component, member) =>
                    {
                        // TryParse also fails on overflow, so typing 40000 for a short yields 0
                        // rather than a clamped 32767.
                        binder.BindNumber<short>(component, member, (s) => { short.TryParse(s, out var i); return i; });
                    }
                },
                { typeof(ushort), (binder, component, member) =>
                    {
                        binder.BindNumber<ushort>(component, member, (s) => { ushort.TryParse(s, out var i); return i; });

                    }
                },
                { typeof(int), (binder, component, member) =>
                    {
                        binder.BindNumber<int>(component, member, (s) => { int.TryParse(s, out var i); return i; });

                    }
                },
                { typeof(uint), (binder, component, member) =>
                    {
                        binder.BindNumber<uint>(component, member, (s) => { uint.TryParse(s, out var i); return i; });
                    }
                },
                { typeof(long), (binder, component, member) =>
                    {
                        binder.BindNumber<long>(component, member, (s) => { long.TryParse(s, out var i); return i; });
                    }
                },
                { typeof(ulong), (binder, component, member) =>
                    {
                        binder.BindNumber<ulong>(component, member, (s) => { ulong.TryParse(s, out var i); return i; });
                    }
                },
                { typeof(float), (binder, component, member) =>
                    {
                        // float.TryParse reads the text with the current culture's decimal
                        // separator; any failure gives 0.
                        binder.BindNumber<float>(component, member, (s) => { float.TryParse(s, out var i); return i; } );
                    }
                },
                { typeof(bool), (binder, component, member) =>
                    {
                        binder.BindBool(component, member);
                    }
                },
                { typeof(string), (binder, component, member) =>
                    {
                        binder.BindString(component, member);
                    }
                },
                { typeof(Vector2), (binder, component, member) =>
                    {
                        binder.BindVector2Field(component, member);
                    }
                },
                { typeof(Vector3), (binder, component, member) =>
                    {
                        binder.BindVector3Field(component, member);
                    }
                },
                { typeof(Vector4), (binder, component, member) =>
                    {
                        binder.BindVector4Field(component, member);
                    }
                },
                { typeof(Range), (binder, component, member) =>
                    {
                        binder.BindRangeField(component, member);
                    }
                },
                { typeof(Level), (binder, component, member) =>
                    {
                        binder.BindLevelField(component, member);
                    }
                },
                { typeof(LocalizableString), (binder, component, member) =>
                    {
                        binder.BindLocalizableString(component, member);
                    }
                },
                { typeof(List<TutorialSettings.Page>), (binder, component, member) =>
                    {
                        binder.BindTutorialPage(component, member);
                    }
                },
            };

        /// <summary>
        /// Holds the data objects of the open selection that want per-frame editor updates.
        /// UpdateComponentMenu adds to it and CloseUi empties it.
        /// </summary>
        private readonly List<IEditorUpdate> componentsUpdate = new List<IEditorUpdate>();

        /// <summary>
        /// Wrapper of the current selection, null while the panel is closed. Its
        /// ObjectSettings.OnMove subscription is held only while it is current.
        /// </summary>
        private EditorGameObject serializeGameObject;
        private ObjectSettings objectSettings;

        /// <summary>
        /// Default widget prefab for each supported type.
        /// </summary>
        [SerializeField]
        private SupportedTypePrefabs typePrefabs;

        /// <summary>
        /// Alternative widget prefabs, used only for members marked with
        /// LevelEditorWidgetAttribute.
        /// </summary>
        [SerializeField]
        private SupportedTypePrefabs customDrawerPrefabs;

        public CustomTypeBinders CustomBinders;
        
        [SerializeField]
        private Text headerPrefab;

        [SerializeField]
        private RectTransform mainContainer;

        [SerializeField]
        private ScrollRect scrollRect;

        [SerializeField]
        private GameObject decorButtonsContainer;
        
        [SerializeField]
        private InputField idInputField;
        
        [SerializeField]
        private Button resetButton;
        [SerializeField]
        private Toggle moveButton;
        [SerializeField]
        private Button deleteButton;

        [Space] 
        [SerializeField] 
        private Button decorToBackButton; 

        [SerializeField] 
        private InputField decorIndexInputField;
        [SerializeField]
        private Button decorMinusButton;
        [SerializeField]
        private Button decorPlusButton;

        [SerializeField] 
        private Button decorToFrontButton;

        /// <summary>
        /// The listeners are removed before being added so that earlier or inspector-assigned
        /// handlers do not fire alongside these.
        /// </summary>
        protected override void OnAwake()
        {
            SceneLoader.OnLoadScene += Close;

            ObjectSelectionManager.OnSelectObject += SelectObject;

            Toolbox.OnCurrentToolChanged += ToolChanged;
            
            resetButton.onClick.RemoveAllListeners();
            resetButton.onClick.AddListener(ResetObject);
            
            moveButton.onValueChanged.RemoveAllListeners();
            moveButton.onValueChanged.AddListener(MoveObject);
            
            deleteButton.onClick.RemoveAllListeners();
            deleteButton.onClick.AddListener(DeleteObject);
            
            decorToBackButton.onClick.RemoveAllListeners();
            decorToBackButton.onClick.AddListener(MoveDecorToBack);
            
            decorToFrontButton.onClick.RemoveAllListeners();
            decorToFrontButton.onClick.AddListener(MoveDecorToFront);
            
            decorMinusButton.onClick.RemoveAllListeners();
            decorMinusButton.onClick.AddListener(IncrementDecorOrder);
            
            decorPlusButton.onClick.RemoveAllListeners();
            decorPlusButton.onClick.AddListener(DecrementDecorOrder);
        }

        /// <summary>
        /// The events are static and outlive this component, so they must be detached here or they
        /// would keep calling into a destroyed object.
        /// </summary>
        public void OnDestroy()
        {
            SceneLoader.OnLoadScene -= Close;

            ObjectSelectionManager.OnSelectObject -= SelectObject;

            Toolbox.OnCurrentToolChanged -= ToolChanged;
        }

        /// <summary>
        /// Runs on every scene load; it skips the teardown while ApplicationClosing is set.
        /// </summary>
        private void Close()
        {
            if (!ApplicationClosing)
            {
                Quit();
            }
        }

        /// <summary>
        /// Hides the inherited member with an empty body, so calls made through a SelectionMenu
        /// reference do nothing.
        /// </summary>
        public new void AllowSelection(bool allow) { }

        public void LateUpdate()
        {
            foreach (var update in componentsUpdate)
            {
                update.OnEditorUpdate();
            }
        }

        /// <summary>
        /// Ignored while the panel is hidden. Any tool other than Select, None included, closes the
        /// panel.
        /// </summary>
        private void ToolChanged(Toolbox.ToolType type, Toolbox.ToolMode mode)
        {
            if (!gameObject.activeInHierarchy)
                return;
            if (type != Toolbox.ToolType.Select)
            {
                Quit();
            }
        }

        /// <summary>
        /// The panel is activated before anything else so its children can be built. CloseUi ends
        /// the previous components' editor session, and the OnMove subscription moves from the old
        /// object to the new one so that only the current object can reset the toggle.
        /// </summary>
        private void SelectObject(GameObject selection)
        {
            gameObject.SetActive(true);
            
            CloseUi();

            if (serializeGameObject != null)
            {
                serializeGameObject.ObjectSettings.OnMove -= OnObjectMoved;
            }

            serializeGameObject = EditorGameObject.FromGameObject(selection);
            
            serializeGameObject.ObjectSettings.OnMove += OnObjectMoved;
            
            UpdateCommonMenu();
            UpdateComponentMenu();
        }
        
        /// <summary>
        /// Unchecking the toggle fires its onValueChanged, which runs MoveObject(false) and returns
        /// the object's control to None.
        /// </summary>
        private void OnObjectMoved(GameObject go, bool isBrush)
        {
            moveButton.isOn = false;
        }

        private void UpdateCommonMenu()
        {
            idInputField.text = serializeGameObject.Identifier.ToString();
            // As in OnObjectMoved, turning the toggle off also ends any move still active.
            moveButton.isOn = false;

            // The ordering buttons apply only to decor elements.
            if (serializeGameObject.ObjectSettings.Type == ObjectSettings.ElementType.Decor)
            {
                decorButtonsContainer.SetActive(true);
                UpdateDecorIndex();
            }
            else
            {
                decorButtonsContainer.SetActive(false);
            }
        }
        
        /// <summary>
        /// Resetting changes the values, so both the common controls and the member widgets are
        /// rebuilt to show them.
        /// </summary>
        private void ResetObject()
        {
            serializeGameObject.ObjectSettings.ResetComponents();
            UpdateCommonMenu();
            UpdateComponentMenu();
        }
        
        /// <summary>
        /// The toggle state maps directly to the object's control: on gives it the Move control,
        /// off gives it None.
        /// </summary>
        private void MoveObject(bool active)
        {
            if (active)
            {
                serializeGameObject.ObjectSettings.Activate(true, ObjectSettings.Control.Move);
            }
            else
            {
                serializeGameObject.ObjectSettings.Activate(false, ObjectSettings.Control.None);
            }
        }

        private void MoveDecorToBack()
        {
            serializeGameObject.ObjectSettings.MoveDecorToBack();
            UpdateDecorIndex();
        }

        private void MoveDecorToFront()
        {
            serializeGameObject.ObjectSettings.MoveDecorToFront();
            UpdateDecorIndex();
        }

        private void IncrementDecorOrder()
        {
            serializeGameObject.ObjectSettings.IncrementDecorOrder();
            UpdateDecorIndex();
        }
        
        private void DecrementDecorOrder()
        {
            serializeGameObject.ObjectSettings.DecrementDecorOrder();
            UpdateDecorIndex();
        }
        
        private void DeleteObject()
        {
            serializeGameObject.ObjectSettings.DeleteObject();
            // Quit also detaches OnMove and deselects, so nothing touches the deleted object
            // afterwards.
            Quit();
        }

        private void UpdateDecorIndex()
        {
            // SortingOrder is shown offset by short.MinValue so the field never goes negative. For
            // example, -32768 displays as 0 and 0 displays as 32768.
            decorIndexInputField.text = (serializeGameObject.ObjectSettings.Decor.SortingOrder - short.MinValue).ToString();
        }

        /// <summary>
        /// Clears the previous widgets and scrolls back to the top. It skips components that are
        /// null, have no data, have no fields, or are ObjectSettings, since the common controls
        /// already cover ObjectSettings.
        /// </summary>
        private void UpdateComponentMenu()
        {
            mainContainer.DestroyChildren();
            mainContainer.anchoredPosition = Vector2.zero;
            foreach (var component in serializeGameObject.Components)
            {
                if (component == null || component.Data == null || component.Type == typeof(ObjectSettings) || component.Fields.Count == 0) continue;

                // OnEditorOpen runs before this component's widgets are created.
                var componentUpdate = component.Data as IEditorUpdate;
                var componentOverride = component.Data as IEditorOverride;
                if (componentUpdate != null)
                {
                    componentsUpdate.Add(componentUpdate);
                    componentUpdate.OnEditorOpen();
                }
                
                // The header goes in first so it sits above the component's widgets. hasMember
                // tracks only members drawn by SetDefaultUi, so a component whose members are all
                // claimed by OverrideMemberUi has its header destroyed.
                var headerText = SetComponentHeader(component);
                var hasMember = false;
                foreach (var member in component.Fields.Keys)
                {
                    // OverrideMemberUi returning true means the component drew the member itself.
                    // It is consulted only when the data implements IEditorOverride.
                    if ((componentOverride == null) || !componentOverride.OverrideMemberUi(this, component, member))
                    {
                        SetDefaultUi(component, member);
                        hasMember = true;
                    }
                }

                if (!hasMember)
                {
                    Destroy(headerText.gameObject);
                }
            }
            // Rebuilds the scroll view at the PostLayout stage so its bounds match the new
            // content.
            scrollRect.Rebuild(CanvasUpdate.PostLayout);
        }

        public Text SetComponentHeader(EditorComponent component)
        {
            // SetParent keeps the world transform by default, so localScale is reset to one to
            // undo the canvas scaling.
            var headerObject = Instantiate(headerPrefab);
            headerObject.transform.SetParent(mainContainer);
            headerObject.transform.localScale = Vector3.one;
            headerObject.text = component.Name;
            return headerObject;
        }

        /// <summary>
        /// Enums are checked first because they use a single shared Enum prefab. For other
        /// supported types, the custom drawer is used only when the member carries the attribute
        /// and customDrawerPrefabs has an entry for that type. Otherwise the default prefab is used
        /// if one exists; if not, no widget is drawn for the member.
        /// </summary>
        public void SetDefaultUi(EditorComponent component, MemberInfo member)
        {
            var memberType = ReflectionHelper.GetMemberType(member);

            var result = EditorComponent.GetSupportedType(memberType, out var supportedType);
            
            if (memberType.IsEnum)
            {
                var binder = InstantiateBinder(EditorComponent.SupportedType.Enum, typePrefabs);
                binder.BindEnumField(component, member);
            }
            else if (result)
            {
                var customDrawerAttribute = member.GetCustomAttributes(typeof(LevelEditorWidgetAttribute), true);
                if (customDrawerAttribute.Length > 0 && customDrawerAttribute[0] != null && customDrawerPrefabs.ContainsKey(supportedType))
                {
                    var binder = InstantiateBinder(supportedType, customDrawerPrefabs);
                    Binders[memberType](binder, component, member);
                }
                else if (typePrefabs.ContainsKey(supportedType))
                {
                    var binder = InstantiateBinder(supportedType, typePrefabs);
                    Binders[memberType](binder, component, member);
                }
            }
        }

        /// <summary>
        /// Any exception from the lookup or instantiation is logged, and null is returned in its
        /// place.
        /// </summary>
        private SupportedTypeBinder InstantiateBinder(EditorComponent.SupportedType supportedType, SupportedTypePrefabs source)
        {
            try
            {
                var instance = Instantiate(source[supportedType]);
                instance.transform.SetParent(mainContainer);
                instance.transform.localScale = Vector3.one;
                return instance;
            }
            catch (Exception e)
            {
                Debug.Log(e);
            }

            return null;
        }
        
        /// <summary>
        /// Does the same parenting as InstantiateBinder, but for a prefab the caller supplies, and
        /// with no exception handling.
        /// </summary>
        public SupportedTypeBinder InstantiateCustomBinder(SupportedTypeBinder prefab)
        {
            var instance = Instantiate(prefab);
            instance.transform.SetParent(mainContainer);
            instance.transform.localScale = Vector3.one;
            return instance;
        }

        /// <summary>
        /// Tears down in order: widgets, editor sessions, the move subscription, the reference,
        /// then visibility, and finally the global selection.
        /// </summary>
        public void Quit()
        {
            mainContainer.DestroyChildren();
            CloseUi();

            if (serializeGameObject != null)
            {
                serializeGameObject.ObjectSettings.OnMove -= OnObjectMoved;
            }
            
            serializeGameObject = null;
            gameObject.SetActive(false);
            ObjectSelectionManager.Instance.Deselect();
        }

        private void CloseUi()
        {
            foreach (var update in componentsUpdate)
            {
                // Entries are null-checked before OnEditorClose is called. The list is then
                // cleared so that LateUpdate stops ticking them.
                update?.OnEditorClose();
            }
            componentsUpdate.Clear();
        }
    }

    /// <summary>
    /// Serializable so the prefab reference can be set in the inspector as part of SelectionMenu.
    /// </summary>
    [Serializable]
    public class CustomTypeBinders
    {
        public SupportedTypeBinder IntStringList;
    }
}
