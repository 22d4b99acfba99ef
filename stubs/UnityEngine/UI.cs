// Stand-in for Unity's engine: the UI text, buttons and events that src/ calls.
namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public class UnityEvent
	{
		private UnityAction m_listeners;

		public void AddListener(UnityAction call)
		{
			m_listeners += call;
		}

		public void Invoke()
		{
			m_listeners?.Invoke();
		}
	}
}

namespace UnityEngine.UI
{
	using UnityEngine.Events;

	public class Text : Behaviour
	{
		public string text = "";
		public int fontSize = 14;
	}

	public class Button : Behaviour
	{
		public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();

		public class ButtonClickedEvent : UnityEvent
		{
		}
	}
}
