/*
 * Turns drags on a UI image into look values on cross-platform virtual axes, and starts or stops
 * automatic fire for presses in a set area. A press records a center point, each drag scales the
 * offset from it and adds it to the value kept from earlier presses, and release stores that sum
 * as the new base. OnEnable registers the axes and sets the scale before pointer events arrive.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;

[RequireComponent(typeof(Image))]
public class MyTouchPad : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
	public enum AxisOption
	{
		Both,
		OnlyHorizontal,
		OnlyVertical
	}
	
	public string horizontalAxisName = "Horizontal";
	public string verticalAxisName = "Vertical";
	public RectTransform fireButtonArea;
	public ButtonsListener buttonListener;
	public AxisOption axesToUse = AxisOption.Both;
	public float Xsensitivity = 1f;
	public float Ysensitivity = 1f;
	
	private Vector2 pointerDelta = new Vector2();
	
	private bool touchSupported;
	/// <summary>
	/// Static, so it is shared by every instance and readable without a reference.
	/// </summary>
	public static bool touched = false;
	
	private Vector3 m_StartPos;
	private Vector2 m_PreviousDelta;
	private Vector3 m_JoytickOutput;
	private bool m_UseX;
	private bool m_UseY;
	private CrossPlatformInputManager.VirtualAxis m_HorizontalVirtualAxis; // Reference to the joystick in the cross platform input
	private CrossPlatformInputManager.VirtualAxis m_VerticalVirtualAxis; // Reference to the joystick in the cross platform input
	private Vector2 m_PreviousTouchPos;
	private Vector2 m_Center;
	private Image m_Image;
	private Vector2 m_PreviousMouse;

	/// <summary>
	/// prevAxisValue is the total kept at the last release; axisValue is that total plus the
	/// current drag.
	/// </summary>
	private Vector2 prevAxisValue;
	private Vector2 axisValue;

	private float touchPadWidth, touchPadHeight;
	private float horizontalContolCoeff, verticalControlCoeff;

	private void OnEnable()
	{
		if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
			touchSupported = true;
		
		// CreateVirtualAxes clears the stored angle, so it is kept across a re-enable.
		Vector2 keptAxisValue = prevAxisValue;
		CreateVirtualAxes();
		prevAxisValue = keptAxisValue;

		// With a 1920x1080 screen, touchPadWidth is 960 and horizontalContolCoeff is 0.375, so a
		// 960-pixel drag at sensitivity 1 adds 360; 1080 pixels vertically adds 180.
		touchPadWidth = Screen.width / 2f;
		touchPadHeight = Screen.height;
		horizontalContolCoeff = 360f / touchPadWidth;
		verticalControlCoeff = 180f / touchPadHeight;

		// Pushes the kept total to the new axes so they do not start from zero.
		UpdateVirtualAxes(Vector2.zero);
	}
	private void Start()
	{
		m_Image = GetComponent<Image>();
		m_Center = m_Image.transform.position;
	}

	public void CreateVirtualAxes()
	{
		// set axes to use
		m_UseX = (axesToUse == AxisOption.Both || axesToUse == AxisOption.OnlyHorizontal);
		m_UseY = (axesToUse == AxisOption.Both || axesToUse == AxisOption.OnlyVertical);
		
		// create new axes based on axes to use
		if (m_UseX)
		{
			// Unregistering first lets the new axis replace one already registered under this
			// name.
			if (CrossPlatformInputManager.AxisExists(horizontalAxisName))
				CrossPlatformInputManager.UnRegisterVirtualAxis(horizontalAxisName);
			
			m_HorizontalVirtualAxis = new CrossPlatformInputManager.VirtualAxis(horizontalAxisName);
			CrossPlatformInputManager.RegisterVirtualAxis(m_HorizontalVirtualAxis);
		}
		if (m_UseY)
		{
			if (CrossPlatformInputManager.AxisExists(verticalAxisName))
				CrossPlatformInputManager.UnRegisterVirtualAxis(verticalAxisName);
			
			m_VerticalVirtualAxis = new CrossPlatformInputManager.VirtualAxis(verticalAxisName);
			CrossPlatformInputManager.RegisterVirtualAxis(m_VerticalVirtualAxis);
		}
		prevAxisValue = Vector2.zero;
	}

	public void OnPointerDown(PointerEventData data)
	{
		// Touch platforms use the event position; elsewhere the mouse position is used.
		if (touchSupported)
			m_Center = data.position;
		else
			m_Center = Input.mousePosition;

		// Fire starts only for presses inside fireButtonArea, while release always stops it.
		if (RectTransformUtility.RectangleContainsScreenPoint(fireButtonArea, data.position, data.pressEventCamera))
		{
			buttonListener.PlayerWeaponFireAuto(true);
		}

		touched = true;
	}

	public void OnDrag(PointerEventData data)
	{
		// Offset is measured from the press point, not the last drag, so it is the whole drag so
		// far.
		pointerDelta = new Vector2(data.position.x - m_Center.x, data.position.y - m_Center.y);

		pointerDelta.x *= Xsensitivity * horizontalContolCoeff;
		pointerDelta.y *= Ysensitivity * verticalControlCoeff;

		UpdateVirtualAxes(pointerDelta);
	}

	private void UpdateVirtualAxes(Vector2 newValue)
	{
		// Example: base (90, 10) and a 100-pixel horizontal drag at coefficient 0.375 give x =
		// 127.5; values are not wrapped.
		axisValue = prevAxisValue + newValue;
		if (m_UseX)
		{
			m_HorizontalVirtualAxis.Update(axisValue.x);
		}
		if (m_UseY)
		{
			m_VerticalVirtualAxis.Update(axisValue.y);
		}
	}

	public void OnPointerUp(PointerEventData data)
	{
		// A press with no drag leaves axisValue unchanged, so the base stays the same.
		prevAxisValue = axisValue;
		buttonListener.PlayerWeaponFireAuto(false);
		touched = false;
	}
}
