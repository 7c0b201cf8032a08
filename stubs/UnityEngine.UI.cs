// Stand-in for UnityEngine.UI and UnityEngine.Events as the plug-in calls them: the button
// click event that a PassiveButton invokes and the listeners added to it.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        // The listeners (the engine keeps its invocable calls under this name).
        public readonly List<UnityAction> m_Calls = new List<UnityAction>();
        public void AddListener(UnityAction call) => m_Calls.Add(call);
        public void AddListener(System.Action call) => m_Calls.Add(new UnityAction(call));
        public void Invoke() { foreach (UnityAction call in m_Calls.ToArray()) call(); }
    }
}

namespace UnityEngine.UI
{
    public class Button
    {
        public class ButtonClickedEvent : Events.UnityEvent { }
    }
}

namespace BepInEx.IL2CPP.Utils
{
    // Extension helpers of the IL2CPP host; imported by the plug-in, nothing is called.
    public static class MonoBehaviourExtensions { }
}
