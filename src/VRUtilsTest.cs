/*
 * On Start, loads three sample frames from Resources by name and logs each name before passing the
 * texture to VRUtils.classify with no path. Only the pixel analysis runs, and the returned layouts
 * are discarded.
 */
using UnityEngine;

public class VRUtilsTest : MonoBehaviour
{
	void Start ()
    {
        doit();
    }

    void doit()
    {
        Debug.Log("3D TV James Camerons Avatar 3d Trailer in Stereoscopic 3D 1080p TRU3D_11");
        Texture2D t = Resources.Load("3D TV James Camerons Avatar 3d Trailer in Stereoscopic 3D 1080p TRU3D_11") as Texture2D;
        VRUtils.classify(t);
      
        Debug.Log("3D TV Tangled 3D Trailer in Stereoscopic 3D 1080p TRU3D_1000");
        t = Resources.Load("3D TV Tangled 3D Trailer in Stereoscopic 3D 1080p TRU3D_1000") as Texture2D;
        VRUtils.classify(t);

        Debug.Log("360 Heros 360 Video Scuba Diving Raw Footage 2500x1250 bit6_100");
        t = Resources.Load("360 Heros 360 Video Scuba Diving Raw Footage 2500x1250 bit6_100") as Texture2D;
        VRUtils.classify(t);
    }

    void OnGUI()
    {

    }
}
