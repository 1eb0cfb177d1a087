// Stand-in for Unity's UI (UnityEngine.UI): a text that holds a string and a button that can be
// enabled. Nothing is drawn; the start prints them.
namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text;
    }

    public class Button : Behaviour
    {
    }
}
