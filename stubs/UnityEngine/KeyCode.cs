// Stand-in for the engine: the keyboard keys the scripts name.
namespace UnityEngine
{
    public enum KeyCode
    {
        Return,
        Escape,
        Space,
        Alpha8,
        Alpha9,
        A,
        C,
        D,
        F,
        S,
        W,
        X,
        Z,
        LeftArrow,
        RightArrow,
        UpArrow,
        DownArrow
    }
}
