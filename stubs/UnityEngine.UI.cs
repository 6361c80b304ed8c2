// Engine stand-in: the UI types that src/ uses.
namespace UnityEngine.UI;

public class Text : Component { public string text; }
public class Button : Component { }
