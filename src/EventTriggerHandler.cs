/*
 * Forwards pointer enter, exit, down and up from the event system to four UnityEvents, one for
 * each. Each event is created the first time its property is read, so the properties never return
 * null and invoking one with no listeners does nothing.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class EventTriggerHandler : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
{
	public UnityEvent onPointerEnter
	{
		get
		{
			if (m_OnPointerEnter == null)
				m_OnPointerEnter = new UnityEvent();

			return m_OnPointerEnter;
		}
	}

	public UnityEvent onPointerExit
	{
		get
		{
			if (m_OnPointerExit == null)
				m_OnPointerExit = new UnityEvent();

			return m_OnPointerExit;
		}
	}

	public UnityEvent onPointerDown
	{
		get
		{
			if (m_OnPointerDown == null)
				m_OnPointerDown = new UnityEvent();

			return m_OnPointerDown;
		}
	}

	public UnityEvent onPointerUp
	{
		get
		{
			if (m_OnPointerUp == null)
				m_OnPointerUp = new UnityEvent();

			return m_OnPointerUp;
		}
	}

	/// <summary>
	/// These fields are private and not marked for serialization, so listeners must be added from
	/// code through the properties.
	/// </summary>
	UnityEvent m_OnPointerEnter;
	UnityEvent m_OnPointerExit;
	UnityEvent m_OnPointerDown;
	UnityEvent m_OnPointerUp;

	public void OnPointerEnter(PointerEventData eventData)
	{
		onPointerEnter.Invoke();
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		onPointerExit.Invoke();
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		onPointerDown.Invoke();
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		onPointerUp.Invoke();
	}
}
