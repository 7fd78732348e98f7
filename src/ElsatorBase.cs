/*
 * Shared base for content items, holding the cross references that DataManager resolves and the
 * virtual hooks that subclasses override. download_required returns an empty request here.
 * dialog_required asks for a download dialog only off GearVR and Vive, when career network use is
 * not allowed and that request is required. track_google_analytics logs the item's page when a
 * tracking id is set, then always logs the class name with the app version.
 */
using System.Collections.Generic;
using simple_json;

public class ElsatorBase{
    public ElsatorMedia media;
    public ElsatorHotspot parent_hotspot;
    public ElsatorInput relative_input;
    public ElsatorFile file;
    public ElsatorFile icon;
    public ElsatorFile image;
    public ElsatorFile audio;
    public ElsatorFile music;
    public ElsatorMedia destination;
    public ElsatorFile spatial_audio;
    public ElsatorFile spatial_fl;
    public ElsatorFile spatial_fr;
    public ElsatorFile spatial_bl;
    public ElsatorFile spatial_br;
    public ElsatorFile icon0;
    public ElsatorFile icon1;
    public ElsatorFile icon2;
    public ElsatorFile icon3;
    public ElsatorFile audio0;
    public ElsatorEffect effect_press;
    public ElsatorFile on_focus_image;


    /// <summary>
    /// DataManager uses this to pair readers with models and to resolve references between items.
    /// </summary>
    public string _id = string.Empty;
    public string hash = string.Empty;
    public string page = string.Empty;
    public List<ElsatorBase> children = new List<ElsatorBase>();

    public List<ElsatorBase> relative_inputs = new List<ElsatorBase>();

    public List<ElsatorFile> icons = new List<ElsatorFile>();
    public List<ElsatorFile> audios = new List<ElsatorFile>();

    public float icon_size = 100;
    /// <summary>
    /// Default size; ElsatorAction sets its collider radius to half of this value.
    /// </summary>
    public float size = 80;

    public ElsatorBase() { 
    }

    public virtual string get_class_name() {
        return string.Empty;
    }

    public virtual bool dialog_required() {

        if (Core.get_instance ().is_gearvr () || Core.get_instance().is_vive()) {
            return false;
        }
        if (Core.get_instance().cache_file_manager.allow_career_network)
        {
            return false;
        }

        return download_required().required;

    }

    public virtual CacheFileRequest download_required() {
        return new CacheFileRequest();
    }

    public virtual void track_google_analytics()
    {
        // The tracking id comes from branding value 83; an empty id or an empty page skips the
        // page log.
        string tracking_id = ElsatorBranding.get_text(83, false);
        if (tracking_id != string.Empty && page != string.Empty)
        {
            GoogleAnalytics.get_instance().LogScreen(page, tracking_id, string.Empty, string.Empty, string.Empty);
        }
        track_internal_google_analytics();
        
    }

    /// <summary>
    /// Uses get_class_name as the screen name together with version_app, so a type that does not
    /// override it logs an empty name.
    /// </summary>
    protected void track_internal_google_analytics() {
        string key = "UA-00000000-0";
        GoogleAnalytics.get_instance().LogScreen(get_class_name(), key, string.Empty, string.Empty, Core.get_instance().version_app);
    }

    /// <summary>
    /// Defaults to false; subclasses override it.
    /// </summary>
    public virtual bool is_true()
    {
        return false;
    }
}
