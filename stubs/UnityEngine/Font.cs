// Stand-in for UnityEngine.Font: a named handle, no glyphs.
namespace UnityEngine {

public class Font : Object {
	public Font(string name) {
		this.name = name;
	}
}

}
