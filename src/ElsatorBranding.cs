/*
 * Holds a branding entry (text, an on/off flag and a file) and looks entries up by level id in the
 * DataManager lists. Navigation walks the before_brandings list: back moves to the previous entry
 * or raises on_home at the start, and navigate routes to the scene of the matching template level.
 * The static get_text, get_bool and get_float read values and fall back to a placeholder or to the
 * caller's default when no entry matches.
 */
using UnityEngine;
using System;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using System.Linq;
using RTLTMPro;

public class ElsatorBranding : ElsatorBase
{
    /// <summary>
    /// Set by back; because it is static, one active entry is shared by every instance.
    /// </summary>
    public static ElsatorBranding active_branding = null;

    public int branding_level_id = -1;
    public int template_level_id = -1;
    public string thumbnail_path = string.Empty;
    public string preview_path = string.Empty;
    public string contents_path = string.Empty;
    public string parent = string.Empty;
    public ElsatorTemplate template = null;
    public string text = string.Empty;
    public bool enable = true;
    public bool removed = false;
    public bool multiple = false;
    public int order = -1;

    public List<ElsatorBranding> children = new List<ElsatorBranding> ();

    public void navigate ()
    {
        Router.get_instance ().nagivate (template_level ().scene_name);
    }

    public void back ()
    {
        ElsatorBranding previous_branding = get_previous ();

        if (previous_branding != null) {
            active_branding = previous_branding;
            active_branding.navigate ();
        } else {
            EventManager.get_instance ().execute ("on_home", null);
        }
    }

    public ElsatorBranding get_next ()
    {
        // IndexOf returns -1 when this entry is absent, so the index becomes 0 and the first entry
        // is returned if the list is not empty.
        int index = DataManager.get_instance ().before_brandings.IndexOf (this) + 1;

        if (DataManager.get_instance ().before_brandings.Count > index) {
            return DataManager.get_instance ().before_brandings [index];
        }

        return null;
    }

    public ElsatorBranding get_previous ()
    {
        // The first entry gives -1 and an absent entry gives -2; both return null.
        int index = DataManager.get_instance ().before_brandings.IndexOf (this) - 1;

        if (index > -1) {
            return DataManager.get_instance ().before_brandings [index];
        }

        return null;
    }


    public ElsatorTemplateLevel template_level ()
    {
        return DataManager.get_instance ().template_levels.FirstOrDefault (t => t.template_level_id == this.template_level_id);
    }

    public override CacheFileRequest download_required ()
    {
        CacheFileRequest request = new CacheFileRequest ();

        ElsatorBrandingLevel branding_level = DataManager.get_instance ().branding_levels.FirstOrDefault (b => b.branding_level_id == this.branding_level_id);
		
        // Only the file of an unpackaged level goes into the request; with no file the request
        // stays as it was constructed.
        if (file != null && !branding_level.packaged) {
            request.merge (file, true);
        }

        return request;
    }

    public static ElsatorBranding get (int branding_level_id)
    {
        return DataManager.get_instance ().brandings.FirstOrDefault (b => b.branding_level_id == branding_level_id);
    }

    public static string get_text (int branding_level_id, bool want_default = true)
    {
        ElsatorBranding branding = ElsatorBranding.get (branding_level_id);
        // An entry's text wins even when empty. The placeholder is used only when no entry exists
        // and want_default is true; otherwise the result is an empty string.
        if (branding != null) {
            return branding.text;
        } else if (want_default) {
            ElsatorBrandingLevel branding_level = DataManager.get_instance ().branding_levels.FirstOrDefault (b => b.branding_level_id == branding_level_id);
            if (branding_level != null) {
                return branding_level.placeholder;
            }
        } 
        
        return string.Empty;
    }

    public static bool get_bool (int branding_level_id, bool default_value) {
		Debug.Log ("branding_level_id : " + branding_level_id);
        ElsatorBranding branding = ElsatorBranding.get (branding_level_id);
        // Returns the entry's enable flag, so default_value applies only when no entry matches.
        if (branding != null) {
            return branding.enable;
        } else {
            return default_value;
        }
    }

    /// <summary>
    /// The text is parsed with Single.Parse in the invariant culture (a dot for decimals); text that
    /// is not a number throws.
    /// </summary>
    public static float get_float (int branding_level_id, float default_value)
    {
        ElsatorBranding branding = ElsatorBranding.get (branding_level_id);
        if (branding != null) {
            return Single.Parse(branding.text, System.Globalization.CultureInfo.InvariantCulture);
        } else {
            return default_value;
        }
    }
}
