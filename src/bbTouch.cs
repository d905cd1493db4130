/*
 * Read-only value that gives a Unity Touch or a UserInput.Mouse the same shape. Gesture code can
 * then handle mouse and touch input the same way.
 */
using UnityEngine;

public struct bbTouch
{
	private float m_TimeDelta;
	private int m_TapCount;
	private TouchPhase m_Phase;
	private Vector2 m_PositionDelta;
	private int m_FingerId;
	private Vector2 m_Position;
	private Vector2 m_RawPosition;
	
	public bbTouch(Touch touch)
	{
		m_PositionDelta = touch.deltaPosition;
		m_TimeDelta = touch.deltaTime;
		m_FingerId = touch.fingerId;
		m_Phase = touch.phase;
		m_Position = touch.position;
		m_RawPosition = touch.rawPosition;
		m_TapCount = touch.tapCount;
	}
	
	/// <summary>
	/// The mouse button number becomes fingerId, rawPosition repeats the position, and tapCount is
	/// fixed at 1.
	/// </summary>
	public bbTouch(UserInput.Mouse mouse)
	{
		m_PositionDelta = mouse.deltaPosition;
		m_Position = mouse.position;
		m_RawPosition = mouse.position;
		m_FingerId = mouse.mouseButton;
		m_Phase = mouse.phase;
		m_TimeDelta = mouse.deltaTime;
		m_TapCount = 1;
	}
	
	public Vector2 deltaPosition { get{return m_PositionDelta;}}
	
	public float deltaTime { get{return m_TimeDelta;}}
	
	public int fingerId { get{return m_FingerId;}}
	
	public TouchPhase phase { get{return m_Phase;}}
	
	public Vector2 position { get{return m_Position;}}
	
	public Vector2 rawPosition { get{return m_RawPosition;}}
	
	public int tapCount { get{return m_TapCount;}}
}
