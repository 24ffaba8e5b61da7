/*
 * Turns pointer presses and drags on a UI element into two cross-platform virtual axes, with a
 * visible knob and border. In static mode the border sits at a fixed anchor, and a press only
 * counts when it lands inside the border's radius. Otherwise the joystick appears where the press
 * lands and hides on release. Start caches the visuals and, one frame later, measures the radius
 * and applies the current static setting, which a settings event can switch at any time. Each drag
 * maps the pointer's offset from the centre to the axes, while the knob is held within the radius.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityStandardAssets.CrossPlatformInput;

public class JoystickAdvanced : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
    private Vector2 pointerDelta;
    private bool touchSupported;
    /// <summary>
    /// Shared by every instance: true from a press until its release or a disable, so other code
    /// can read it without a reference.
    /// </summary>
    public static bool touched;
    private Image joystickImage;
    private GameObject joystickBorderGo;
    public string horizontalAxisName = "h"; // The name given to the horizontal axis for the cross platform input
    public string verticalAxisName = "v"; // The name given to the vertical axis for the cross platform input
    public RectTransform joystickImageTransform, joystickBorderTransform,staticJoystickPositionTr;
    public Canvas canvas;
    

    public float Xsensitivity = 1f;
    public float Ysensitivity = 1f;

    Vector3 m_StartPos;
    Vector2 joyPosV2, direction;
    Vector3 m_JoytickOutput;
	CrossPlatformInputManager.VirtualAxis m_HorizontalVirtualAxis; // Reference to the joystick in the cross platform input
	CrossPlatformInputManager.VirtualAxis m_VerticalVirtualAxis; // Reference to the joystick in the cross platform input

    private Vector2 m_PreviousTouchPos; // Used for relative touch input
    private Vector2 m_Center;
    private Vector2 startPos;

    private UnityEngine.UI.Image m_Image;
    private Vector2 m_PreviousMouse, prevAxisValue;

    /// <summary>
    /// joystickMoveRadius is half the border's width in screen pixels, set by GetRectWifth, and
    /// stays zero until that coroutine runs.
    /// </summary>
    float joystickMoveRadius,touchPadHeight;
    bool staticJoystick;
    /// <summary>
    /// Only used in static mode: records whether the current press began inside the border, which
    /// gates OnDrag.
    /// </summary>
    bool correctJoystickStart;

    void Start()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
        {
            // On mobile the press point comes from the event; elsewhere it is read from the mouse
            // position instead.
            touchSupported = true;
        }

        SettingsManager.OnStaticJoystickSettingsChange += SetStaticJoystick;
        joystickImage = joystickImageTransform.GetComponent<Image>();
        joystickBorderGo = joystickBorderTransform.gameObject;
        
        StartCoroutine(GetRectWifth());
    }

    public IEnumerator GetRectWifth()
    {
        // Waiting for the end of the frame lets layout and canvas scaling settle before the
        // border's rect is measured.
        yield return new WaitForEndOfFrame();
        // Rect width is in canvas units, so multiplying by the scale factor gives screen pixels to
        // match pointer positions; a width of 200 at scale 1.5 gives a radius of 150.
        joystickMoveRadius = joystickBorderTransform.rect.width * canvas.scaleFactor / 2;
        SetStaticJoystick(SettingsManager.enableStaticJoystick);
    }
    void OnEnable()
    {
        CreateVirtualAxes();
        // A re-enable after Start listens to the setting again and shows the joystick as it asks,
        // undoing OnDisable.
        if (joystickBorderGo != null)
        {
            SettingsManager.OnStaticJoystickSettingsChange += SetStaticJoystick;
            SetStaticJoystick(SettingsManager.enableStaticJoystick);
        }
    }
    public void SetStaticJoystick(bool _static)
    {
        staticJoystick = _static;
        
        if (staticJoystick)
        {
            joystickBorderGo.SetActive(true);
            joystickImage.enabled = true;
            joystickImageTransform.position = staticJoystickPositionTr.position;
            joystickBorderTransform.position = staticJoystickPositionTr.position;
        }
        else
        {
            joystickBorderGo.SetActive(false);
            joystickImage.enabled = false;
        }

    }
    void CreateVirtualAxes()
    {
        // An axis with the same name is unregistered first, so a re-enable or a second joystick
        // using these names replaces the old axis instead of registering it twice.
        if (CrossPlatformInputManager.AxisExists(horizontalAxisName))
            CrossPlatformInputManager.UnRegisterVirtualAxis(horizontalAxisName);
        m_HorizontalVirtualAxis = new CrossPlatformInputManager.VirtualAxis(horizontalAxisName);
        CrossPlatformInputManager.RegisterVirtualAxis(m_HorizontalVirtualAxis);

        if (CrossPlatformInputManager.AxisExists(verticalAxisName))
            CrossPlatformInputManager.UnRegisterVirtualAxis(verticalAxisName);
        m_VerticalVirtualAxis = new CrossPlatformInputManager.VirtualAxis(verticalAxisName);
        CrossPlatformInputManager.RegisterVirtualAxis(m_VerticalVirtualAxis);
    }

    public void OnPointerDown(PointerEventData data)
    {
        touched = true;

        if (staticJoystick)
        {
            m_Center = staticJoystickPositionTr.position;
            if (touchSupported)
            {
                startPos = data.position;
            }
            else
            {
                startPos = Input.mousePosition;
            }

            // A press outside the radius leaves the axes untouched and marks the start as wrong,
            // so the whole drag is ignored until release.
            if ((m_Center - startPos).magnitude < joystickMoveRadius)
            {
                correctJoystickStart = true;

                joystickImageTransform.position = startPos;

                pointerDelta.x = data.position.x - m_Center.x;
                pointerDelta.y = data.position.y - m_Center.y;
                // Equals the offset divided by the radius: with radius 100, a press 50 pixels
                // right of centre gives (0.5, 0).
                direction = pointerDelta.normalized * pointerDelta.magnitude / joystickMoveRadius;

                UpdateVirtualAxes(direction);
            }
            else
            {
                correctJoystickStart = false;
            }
        }
        else
        {
            if (touchSupported)
            {
                // The press point becomes the centre, so the drag starts from a zero offset and no
                // axis update is needed here.
                m_Center = data.position;
            }
            else
            {
                m_Center = Input.mousePosition;
            }

            joystickImage.enabled = true;
            joystickBorderGo.SetActive(true);

            joystickImageTransform.position = m_Center;
            joystickBorderTransform.position = m_Center;
        }
        
    }

    public void OnDrag(PointerEventData data)
    {
        if (staticJoystick && !correctJoystickStart)
            return;

        pointerDelta.x = data.position.x - m_Center.x;
        pointerDelta.y = data.position.y - m_Center.y;

        // The axis value is not clamped: with radius 100, dragging 150 pixels right sends 1.5,
        // while the knob below stops at 100.
        direction = pointerDelta.normalized * pointerDelta.magnitude / joystickMoveRadius;

        UpdateVirtualAxes(direction);

        // Only the knob's drawn offset is limited, keeping it on the border's edge.
        if (pointerDelta.magnitude > joystickMoveRadius)
            pointerDelta = pointerDelta.normalized * joystickMoveRadius;
        joyPosV2 = m_Center + pointerDelta;
        joystickImageTransform.position = new Vector3(joyPosV2.x, joyPosV2.y, 0);
    }

    void UpdateVirtualAxes(Vector2 newValue)
    {
        m_HorizontalVirtualAxis.Update(newValue.x);
        m_VerticalVirtualAxis.Update(newValue.y);
    }

    public void OnPointerUp(PointerEventData data)
    {
        m_HorizontalVirtualAxis.Update(0);
        m_VerticalVirtualAxis.Update(0);
        touched = false;
        correctJoystickStart = false;

        if (!staticJoystick)
        {
            joystickImage.enabled = false;
            joystickBorderGo.SetActive(false);
        }
        else
        {
            // In static mode the border stays visible and only the knob snaps back to the anchor.
            joystickImageTransform.position = staticJoystickPositionTr.position;
        }
    }
    void OnDisable()
    {
        joystickImage.enabled = false;
        joystickBorderGo.SetActive(false);
        correctJoystickStart = false;
        // A drag cut short by the disable ends here, so no movement input stays.
        UpdateVirtualAxes(Vector2.zero);
        touched = false;

        if (!staticJoystick)
        {
            joystickImage.enabled = false;
            joystickBorderGo.SetActive(false);
        }

        // Matches the subscription made in Start or OnEnable, so a disabled joystick no longer
        // reacts to setting changes.
        SettingsManager.OnStaticJoystickSettingsChange -= SetStaticJoystick;
        
    }
}
