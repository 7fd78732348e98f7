/*
 * Works out how a video frame is laid out for stereo or panoramic viewing and maps that layout to
 * the screen model and icon to load from Resources. classify picks a VRType first from keywords in
 * the file path and, failing that, by sampling pixels of a frame. load_screen_object and
 * get_vr_mode_icon_path turn a VRType into Resources paths, and get_vr_mode_from_string parses one
 * from its name. set_layer with the per-eye layer ids puts a screen hierarchy on one eye's layer,
 * and a device-name list turns off distortion correction.
 */
using System.Collections.Generic;
using UnityEngine;

public class VRUtils
{
    /// <summary>
    /// Layer numbers for objects seen by only the left or only the right eye; set_layer applies
    /// them to whole hierarchies.
    /// </summary>
    public static int left_eye_layer_id = 20;
    public static int right_eye_layer_id = 21;

    /// <summary>
    /// Minimum ratio between the two pixel-difference sums in classify before a frame counts as
    /// stacked or side by side; at 2.0, one sum must be more than twice the other.
    /// </summary>
    private static float threshold = 2.0f;

    /// <summary>
    /// Resources paths, without extension, of the screen prefabs that load_screen_object picks per
    /// VRType and eye.
    /// </summary>
    private static string   screen_single_model = "Models/screens/screen_single";
    private static string        screen_left_model = "Models/screens/screen_left";
    private static string       screen_right_model = "Models/screens/screen_right";
    private static string         screen_top_model = "Models/screens/screen_top";
    private static string      screen_bottom_model = "Models/screens/screen_bottom";

    private static string            half_sphere = "Models/screens/half_sphere";
    private static string       half_sphere_left = "Models/screens/half_sphere_left";
    private static string      half_sphere_right = "Models/screens/half_sphere_right";
    private static string        half_sphere_top = "Models/screens/half_sphere_top";
    private static string     half_sphere_bottom = "Models/screens/half_sphere_bottom";
    
    private static string             sphere_model = "Models/screens/sphere";
    
    private static string               sphere_top = "Models/screens/sphere_top";
    private static string            sphere_bottom = "Models/screens/sphere_bottom";

    private static string               sphere_box = "Models/screens/spherical_box";
    private static string           sphere_pyramid = "Models/screens/spherical_pyramid";

    private int classify_count = 256;

    private static string   cubic_3d_sbs_left_model  = "Models/screens/cubic_3d_sbs_left";
    private static string   cubic_3d_sbs_right_model = "Models/screens/cubic_3d_sbs_right";

    private static string   cubic_3d_stack_left_model  = "Models/screens/cubic_3d_stack_left";
    private static string   cubic_3d_stack_right_model = "Models/screens/cubic_3d_stack_right";

    public VRUtils()
    {

    }

    /// <summary>
    /// Chooses which half of a stereo layout load_screen_object returns; mono layouts give the same
    /// model for both values.
    /// </summary>
    public enum VREye
    {
        Left = 0,
        Right = 1
    }

    public enum VRHeadTrakingMode
    {
        Rich = 0,
        RichRollKiller = 1,
        Simple = 2,
        Nothing = 3
    }

    /// <summary>
    /// The member names are the strings get_vr_mode_from_string accepts, and the explicit numbers
    /// are what a numeric string parses to.
    /// </summary>
    public enum VRType
    {
        Single = 0,
        Single180 = 1,
        LeftRight = 2,
        TopBottom = 3,
        Spherical = 4,
        LeftRight180 = 5,
        TopBottom180 = 6,
        LeftRightSpherial = 7,
        TopBottomSpherial = 8,
        SphericalFacebook = 9,
        SphericalFacebookDual = 10,
        SphericalCube  = 11,
        SphericalPyramid  = 12,
        cubic_3d_sbs = 13,
        cubic_3d_stack = 14
    }

    /// <summary>
    /// Exact device names, compared case-sensitively with SystemInfo.deviceName, for which
    /// distortion correction is reported as unsupported.
    /// </summary>
    private static List<string> black_list = new List<string>
    {
        "samsung GT-I9100",
        "samsung GT-I9300",
        "HUAWEI HUAWEI P6-U06"
    };

    /// <summary>
    /// Recurses into every descendant, since setting a parent's layer leaves its children's layers
    /// unchanged.
    /// </summary>
    public static void set_layer(GameObject gameobject, int layer)
    {
        gameobject.layer = layer;
        foreach (Transform t in gameobject.transform)
        {
            set_layer(t.gameObject, layer);
        }
    }

    /// <summary>
    /// Path keywords win over pixel analysis and are tested in a fixed order, with more specific
    /// keywords first. A path with 360_3D is top-bottom spherical. A path with 360 but no 3D is
    /// spherical. A 180 or 3D path without 360 splits on SBS or sbs. All checks are case-sensitive.
    /// With the default empty path no keyword matches, so only the image decides.
    /// </summary>
    public static VRType classify(Texture2D image, string path = "")
    {
        if (path.Contains("360_3D"))
        {
            return VRType.TopBottomSpherial;
        }

        if (path.Contains("RealPorn"))
        {
            // Within this keyword group, a path that also holds the second keyword gives
            // top-bottom 180; any other gives left-right 180.
            if (path.Contains("GearVR"))
            {
                return VRType.TopBottom180;
            }
            else
            {
                return VRType.LeftRight180;
            }
        }

        if (path.Contains("ScareCampaign"))
        {
            return VRType.TopBottomSpherial;
        }

        // Reached only when no earlier keyword matched, so a path with 360 and 3D but not 360_3D
        // still ends as top-bottom spherical here.
        if (path.Contains("360"))
        {
            if(path.Contains("3D"))
            {
                return VRType.TopBottomSpherial;
            }
            
            return VRType.Spherical;
        }

        if (path.Contains("180"))
        {
            if (path.Contains("SBS") || path.Contains("sbs"))
            {
                return VRType.LeftRight180;
            }

            return VRType.Single180;
        }

        // A 3D path without SBS or sbs is taken to be top-bottom.
        if (path.Contains("3D"))
        {
            if (path.Contains("SBS") || path.Contains("sbs"))
            {
                return VRType.LeftRight;
            }

            return VRType.TopBottom;
        }

        // Without a texture there is nothing to sample, so the mono layout is returned.
        if(image == null)
        {
            return VRType.Single;
        }

        // Half sizes use integer division, so 1920x1080 gives 960 and 540. Samples come from the
        // first quadrant and are compared with the points offset by these halves.
        int width = image.width / 2;
        int height = image.height / 2;

        float left_right_dif = 0.0f;
        float bottom_top_dif = 0.0f;

        // Reads one pixel first: if reading the texture throws, as GetPixel does on a texture that
        // is not readable, the frame is treated as mono instead of failing inside the loop.
        try
        {
            Color pixel = image.GetPixel(0, 0);
        }
        catch
        {
            return VRType.Single;
        }

        // Takes 300 random points, and integer Random.Range excludes its maximum, so x + width and
        // y + height stay inside the image. Each point adds its squared RGB distance to the point
        // half a width away and to the point half a height away.
        for (int i = 0; i < 300; i++)
        {
            int x = Random.Range(0, width);
            int y = Random.Range(0, height);

            Color top_left = image.GetPixel(x, y);
            Color top_right = image.GetPixel(x + width, y);
            Color bottom_left = image.GetPixel(x, y + height);

            Vector3 tl = new Vector3(top_left.r, top_left.g, top_left.b);
            Vector3 tr = new Vector3(top_right.r, top_right.g, top_right.b);
            Vector3 bl = new Vector3(bottom_left.r, bottom_left.g, bottom_left.b);

            left_right_dif += (tl - tr).sqrMagnitude;
            bottom_top_dif += (tl - bl).sqrMagnitude;
        }

        float sides_difference = 0.0f;
        for (int i = 0; i < image.height; i++)
        {
            Color left_side = image.GetPixel(0, i);
            Color right_side = image.GetPixel(image.width - 1, i);
            Vector3 ls = new Vector3(left_side.r, left_side.g, left_side.b);
            Vector3 rs = new Vector3(right_side.r, right_side.g, right_side.b);
            sides_difference += (ls - rs).sqrMagnitude;
        }

        // If the halves across the width differ far more than the halves across the height, the
        // upper and lower halves match, so the frame is stacked; the reverse means side by side.
        // Sums of 30 and 10 give 3 > 2, so TopBottom; 15 and 10 give 1.5, so Single. Float
        // division does not throw: a zero denominator under a nonzero sum gives infinity and picks
        // a layout, while both zero gives NaN, fails the test and falls to Single.
        if (left_right_dif > bottom_top_dif)
        {
            if ((left_right_dif / bottom_top_dif) > threshold)
            {
                return VRType.TopBottom;
            }
        }
        else if ((bottom_top_dif / left_right_dif) > threshold)
        {
            return VRType.LeftRight;
        }

        return VRType.Single;
    }

    /// <summary>
    /// Returns false only on an exact match with a listed name; every other device, including an
    /// unknown name, gets true.
    /// </summary>
    public static bool is_support_distortion_correction()
    {
        string device_name = SystemInfo.deviceName;
        if (black_list.Contains(device_name))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Enum.Parse is case-sensitive and throws ArgumentException for a name that is not in the
    /// enum, such as an empty string. A numeric string like 4 also parses, giving Spherical.
    /// </summary>
    public static VRType get_vr_mode_from_string(string mode_string)
    {
        return (VRType)System.Enum.Parse(typeof(VRType), mode_string);
    }

    /// <summary>
    /// Builds a Resources path under Textures/filtered/icons/. Types without their own case, such
    /// as SphericalCube or cubic_3d_sbs, keep the single-video icon.
    /// </summary>
    public static string get_vr_mode_icon_path(VRType t)
    {

        string main_directory = "Textures/filtered/icons/";
        string icon = "icon_video_single";

        switch (t)
        {
            case VRUtils.VRType.Single:
                icon = "icon_video_single";
                break;
            case VRUtils.VRType.Single180:
                icon = "icon_video_single_180";
                break;
            case VRUtils.VRType.LeftRight:
                icon = "icon_video_left_right";
                break;
            case VRUtils.VRType.LeftRight180:
                icon = "icon_video_left_right_180";
                break;
            case VRUtils.VRType.Spherical:
                icon = "icon_video_spherical";
                break;
            case VRUtils.VRType.TopBottom:
                icon = "icon_video_top_bottom";
                break;
            case VRUtils.VRType.TopBottom180:
                icon = "icon_video_top_bottom_180";
                break;
            case VRUtils.VRType.TopBottomSpherial:
                icon = "icon_video_top_bottom_spherical";
                break;
        }

        return main_directory + icon;
    }

    /// <summary>
    /// Returns the prefab asset loaded from Resources, not a scene instance. Mono layouts such as
    /// Single, Single180 and Spherical load one model for both eyes. Stereo layouts load the left
    /// or top model for VREye.Left and the right or bottom model otherwise. SphericalCube and the
    /// two types listed just before it share the spherical box model.
    /// </summary>
    public static GameObject load_screen_object(VRType vr_type, VREye eye)
    {
        switch (vr_type)
        {
            case VRType.Single:
                if (eye == VREye.Left)
                {
                    return Resources.Load(screen_single_model) as GameObject;
                }
                return Resources.Load(screen_single_model) as GameObject;
            case VRType.Single180:
                if (eye == VREye.Left)
                {
                    return Resources.Load(half_sphere) as GameObject;
                }
                return Resources.Load(half_sphere) as GameObject;
            case VRType.LeftRight:
                if (eye == VREye.Left)
                {
                    return Resources.Load(screen_left_model) as GameObject;
                }
                return Resources.Load(screen_right_model) as GameObject;
            case VRType.TopBottom:
                if (eye == VREye.Left)
                {
                    return Resources.Load(screen_top_model) as GameObject;
                }
                return Resources.Load(screen_bottom_model) as GameObject;
            case VRType.Spherical:
                if (eye == VREye.Left)
                {
                    return Resources.Load(sphere_model) as GameObject;
                }
                return Resources.Load(sphere_model) as GameObject;
            case VRType.LeftRight180:
                if (eye == VREye.Left)
                {
                    return Resources.Load(half_sphere_left) as GameObject;
                }
                return Resources.Load(half_sphere_right) as GameObject;
            case VRType.TopBottom180:
                if (eye == VREye.Left)
                {
                    return Resources.Load(half_sphere_top) as GameObject;
                }
                return Resources.Load(half_sphere_bottom) as GameObject;
            case VRType.TopBottomSpherial:
                if (eye == VREye.Left)
                {
                    return Resources.Load(sphere_top) as GameObject;
                }
                return Resources.Load(sphere_bottom) as GameObject;
            case VRType.SphericalFacebook:
                if (eye == VREye.Left)
                {
                    return Resources.Load(sphere_box) as GameObject;
                }
                return Resources.Load(sphere_box) as GameObject;
            case VRType.SphericalFacebookDual:
                if (eye == VREye.Left)
                {
                    return Resources.Load(sphere_box) as GameObject;
                }
                return Resources.Load(sphere_box) as GameObject;
            case VRType.SphericalCube:
                if (eye == VREye.Left)
                {
                    return Resources.Load(sphere_box) as GameObject;
                }
                return Resources.Load(sphere_box) as GameObject;
            case VRType.SphericalPyramid:
                if (eye == VREye.Left)
                {
                    return Resources.Load(sphere_pyramid) as GameObject;
                }
                return Resources.Load(sphere_pyramid) as GameObject;
            case VRType.cubic_3d_sbs:
                if (eye == VREye.Left)
                {
                    return Resources.Load(cubic_3d_sbs_left_model) as GameObject;
                }
                return Resources.Load(cubic_3d_sbs_right_model) as GameObject;
            case VRType.cubic_3d_stack:
                if (eye == VREye.Left)
                {
                    return Resources.Load(cubic_3d_stack_left_model) as GameObject;
                }
                return Resources.Load(cubic_3d_stack_right_model) as GameObject;
        }

        // Reached for any value without a case, such as an integer cast outside the enum.
        // Resources.Load also yields null for a missing asset, and the as cast yields null for an
        // asset that is not a GameObject.
        return null;
    }
}
