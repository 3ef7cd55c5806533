/*
 * Publishes sixteen inspector-assigned Rotorz tile brushes through static properties, so other
 * code can reach them without a reference to this component. There are blood and spit variants,
 * each for top, bottom, left, right and four slope orientations. The copy happens once in
 * OnCreate, so the statics stay unset until an instance is created, and a later instance
 * overwrites them with its own assignments.
 */
using Rotorz.Tile;
using UnityEngine;

public class BrushManager : BaseComponent
{
    /// <summary>
    /// Each serialized brush slot is set in the inspector and mirrored to the static property of
    /// the same name in PascalCase.
    /// </summary>
    [SerializeField]
    Brush bloodTop;

    [SerializeField]
    Brush bloodBottom;

    [SerializeField]
    Brush bloodLeft;

    [SerializeField]
    Brush bloodRight;

    [SerializeField]
    Brush bloodSlopeLeftTop;

    [SerializeField]
    Brush bloodSlopeLeftBottom;

    [SerializeField]
    Brush bloodSlopeRightTop;

    [SerializeField]
    Brush bloodSlopeRightBottom;

    [SerializeField]
    Brush spitTop;

    [SerializeField]
    Brush spitBottom;

    [SerializeField]
    Brush spitLeft;

    [SerializeField]
    Brush spitRight;

    [SerializeField]
    Brush spitSlopeLeftTop;

    [SerializeField]
    Brush spitSlopeLeftBottom;

    [SerializeField]
    Brush spitSlopeRightTop;

    [SerializeField]
    Brush spitSlopeRightBottom;

    /// <summary>
    /// The setters are private, so only OnCreate assigns these, and this class never resets them
    /// when the component is destroyed.
    /// </summary>
    public static Brush BloodTop { get; private set; }
    public static Brush BloodBottom { get; private set; }
    public static Brush BloodLeft { get; private set; }
    public static Brush BloodRight { get; private set; }
    public static Brush BloodSlopeLeftTop { get; private set; }
    public static Brush BloodSlopeLeftBottom { get; private set; }
    public static Brush BloodSlopeRightTop { get; private set; }
    public static Brush BloodSlopeRightBottom { get; private set; }
    public static Brush SpitTop { get; private set; }
    public static Brush SpitBottom { get; private set; }
    public static Brush SpitLeft { get; private set; }
    public static Brush SpitRight { get; private set; }
    public static Brush SpitSlopeLeftTop { get; private set; }
    public static Brush SpitSlopeLeftBottom { get; private set; }
    public static Brush SpitSlopeRightTop { get; private set; }
    public static Brush SpitSlopeRightBottom { get; private set; }

    /// <summary>
    /// Each serialized field is copied into its static counterpart, so a slot left empty in the
    /// inspector publishes null.
    /// </summary>
    protected override void OnCreate()
    {
        BloodTop = bloodTop;
        BloodBottom = bloodBottom;
        BloodLeft = bloodLeft;
        BloodRight = bloodRight;
        BloodSlopeLeftTop = bloodSlopeLeftTop;
        BloodSlopeLeftBottom = bloodSlopeLeftBottom;
        BloodSlopeRightTop = bloodSlopeRightTop;
        BloodSlopeRightBottom = bloodSlopeRightBottom;
        SpitTop = spitTop;
        SpitBottom = spitBottom;
        SpitLeft = spitLeft;
        SpitRight = spitRight;
        SpitSlopeLeftTop = spitSlopeLeftTop;
        SpitSlopeLeftBottom = spitSlopeLeftBottom;
        SpitSlopeRightTop = spitSlopeRightTop;
        SpitSlopeRightBottom = spitSlopeRightBottom;
    }
}
