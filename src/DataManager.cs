/*
 * Loads the app's content model into a lazily created singleton, either from JSON resources under
 * Levels (init_customizes) or from one JSON bundle string (init_customizes_with_bundle). Each
 * content kind is parsed twice from the same JSON: once into model lists (medias, hotspots, ...)
 * and once into reader lists (_medias, _hotspots, ...). Both load paths end in post_initialize,
 * which hands each model to the reader with the same _id, drops medias without a file, attaches
 * renditions, repoints media references at the shared instances in medias, groups brandings and
 * then sets initialized. init only loads the level lookup tables.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class DataManager {

    /// <summary>
    /// Set true only at the end of post_initialize, so it means every cross reference has been
    /// resolved.
    /// </summary>
    public bool initialized = false;
    public bool ready_to_initialize = false;
    /// <summary>
    /// Set by init_customizes_with_bundle when it starts; init_customizes leaves it alone.
    /// </summary>
    public bool initialize_started= false;
    /// <summary>
    /// Model lists; post_initialize rewrites the media references held by their items so they point
    /// at entries of medias.
    /// </summary>
    public List<ElsatorMedia> medias;

    public List<ElsatorHotspot> hotspots;

    public List<ElsatorLink> links;

    public List<ElsatorAction> actions;

    public List<ElsatorInput> inputs;

    public List<ElsatorBranding> brandings;

    public List<ElsatorFolder> folders;

    public List<ElsatorFile> files;

    public List<ElsatorEffect> effects;

    /// <summary>
    /// Reader lists parsed from the same JSON as the model lists above; post_initialize pairs them
    /// with models by _id. Files have no reader list.
    /// </summary>
    public List<ElsatorMediaReader> _medias;

    public List<ElsatorHotspotReader> _hotspots;

    public List<ElsatorLinkReader> _links;

    public List<ElsatorActionReader> _actions;

    public List<ElsatorInputReader> _inputs;

    public List<ElsatorBrandingReader> _brandings;

    public List<ElsatorFolderReader> _folders;

    public List<ElsatorEffectReader> _effects;

    public List<ElsatorAwsLevel> aws_levels;

    public List<ElsatorBrandingLevel> branding_levels;

    public List<ElsatorCategoryLevel> category_levels;

    public List<ElsatorColorLevel> color_levels;

    public List<ElsatorDialogLevel> dialog_levels;

    public List<ElsatorErrorLevel> error_levels;

    public List<ElsatorFeatureLevel> feature_levels;

    public List<ElsatorFontLevel> font_levels;

    public List<ElsatorFontSizeLevel> font_size_levels;

    public List<ElsatorGradeLevel> grade_levels;

    public List<ElsatorLinkLevel> link_levels;

    public List<ElsatorLocationLevel> location_levels;

    public List<ElsatorPlatformLevel> platform_levels;

    public List<ElsatorSceneLevel> scene_levels;

    public List<ElsatorSettingLevel> setting_levels;

    public List<ElsatorSidebarLevel> sidebar_levels;

    public List<ElsatorTemplateLevel> template_levels;

    public List<ElsatorTutorialLevel> tutorial_levels;

    /// <summary>
    /// Top-level brandings rebuilt by post_initialize: level id 50, not removed, sorted by order,
    /// each with its children attached.
    /// </summary>
    public List<ElsatorBranding> before_brandings = new List<ElsatorBranding>();
    /// <summary>
    /// Private, so get_instance is the only way to obtain a DataManager.
    /// </summary>
    private DataManager() { }
    protected static DataManager instance = null;

    public void init_customizes() {
        Debug.Log("init_customizes");
        // Readers and models for one kind come from the same resource path, so they share _id
        // values, which post_initialize needs in order to pair them.
        _medias = simple_json.JsonFill.create_from_resource<List<ElsatorMediaReader>>("Levels/Medias");
        _hotspots = simple_json.JsonFill.create_from_resource<List<ElsatorHotspotReader>>("Levels/Hotspots");
        _links = simple_json.JsonFill.create_from_resource<List<ElsatorLinkReader>>("Levels/Links");
        _actions = simple_json.JsonFill.create_from_resource<List<ElsatorActionReader>>("Levels/Actions");
        _inputs = simple_json.JsonFill.create_from_resource<List<ElsatorInputReader>>("Levels/Inputs");
        _brandings = simple_json.JsonFill.create_from_resource<List<ElsatorBrandingReader>>("Levels/Brandings");
        _folders = simple_json.JsonFill.create_from_resource<List<ElsatorFolderReader>>("Levels/Folders");
        _effects = simple_json.JsonFill.create_from_resource<List<ElsatorEffectReader>>("Levels/Effects");
        medias = simple_json.JsonFill.create_from_resource<List<ElsatorMedia>>("Levels/Medias");
        hotspots = simple_json.JsonFill.create_from_resource<List<ElsatorHotspot>>("Levels/Hotspots");
        links = simple_json.JsonFill.create_from_resource<List<ElsatorLink>>("Levels/Links");
        actions = simple_json.JsonFill.create_from_resource<List<ElsatorAction>>("Levels/Actions");
        inputs = simple_json.JsonFill.create_from_resource<List<ElsatorInput>>("Levels/Inputs");
        brandings = simple_json.JsonFill.create_from_resource<List<ElsatorBranding>>("Levels/Brandings");
        folders = simple_json.JsonFill.create_from_resource<List<ElsatorFolder>>("Levels/Folders");
        effects = simple_json.JsonFill.create_from_resource<List<ElsatorEffect>>("Levels/Effects");
        files = simple_json.JsonFill.create_from_resource<List<ElsatorFile>>("Levels/Files");

        // post_files is not called on this path, so no file existence checks run for
        // resource-loaded content.
        post_initialize();
    }

    public void init_customizes_with_bundle(string json_string){
        // Marks the shared instance as started before any parsing happens.
        get_instance ().initialize_started = true;
        Debug.Log (json_string);
        Debug.Log ("init_customizes_with_bundle ");
        // The same JSON is parsed twice, into model and reader shapes. The Count logs below expect
        // every list in bundle.data to be present, since a null list would throw there.
        ElsatorBundle bundle = simple_json.JsonFill.create<ElsatorBundle>(json_string);
        ElsatorBundleReader bundle_reader = simple_json.JsonFill.create<ElsatorBundleReader>(json_string);



        Debug.Log ("medias:"+bundle.data.medias.Count);
        _medias = bundle_reader.data.medias;
        medias = bundle.data.medias;

        Debug.Log ("hotspots:"+bundle.data.hotspots.Count);
        _hotspots = bundle_reader.data.hotspots;
        hotspots = bundle.data.hotspots;
        Debug.Log ("links:"+bundle.data.links.Count);
        _links = bundle_reader.data.links;
        links = bundle.data.links;
        Debug.Log ("actions:"+bundle.data.actions.Count);
        _actions = bundle_reader.data.actions;
        actions = bundle.data.actions;
        Debug.Log ("inputs:"+bundle.data.inputs.Count);
        _inputs = bundle_reader.data.inputs;
        inputs = bundle.data.inputs;
        Debug.Log ("brandings:"+bundle.data.brandings.Count);
        _brandings = bundle_reader.data.brandings;
        brandings = bundle.data.brandings;
        Debug.Log ("folders:"+bundle.data.folders.Count);
        _folders = bundle_reader.data.folders;
        folders = bundle.data.folders;
        Debug.Log ("effects:"+bundle.data.effects.Count);
        _effects = bundle_reader.data.effects;
        effects = bundle.data.effects;

        Debug.Log ("files:"+bundle.data.files.Count);
        files = bundle.data.files;

        // File checks run before post_initialize, and only for a dynamic app that is online.
        post_files();
        post_initialize();
    }

    /// <summary>
    /// The steps run in this order: readers fill models, medias without a file are removed,
    /// renditions and media destinations are set, then hotspots, links, actions and inputs are
    /// repointed at the surviving medias. A reference to a removed media therefore becomes null.
    /// </summary>
    private void post_initialize(){
        Debug.Log ("post_initialize ");
        Debug.Log ("fill media ");
        // Each pairing expects a reader with the same _id; with none, FirstOrDefault yields null
        // and the fill call throws. Effects and folders are filled here but not repointed below.
        foreach(ElsatorMedia instance in medias){
            _medias.FirstOrDefault(m => m._id == instance._id).fill(instance);
        }
        Debug.Log ("fill effect ");
        foreach(ElsatorEffect instance in effects){
            _effects.FirstOrDefault(m => m._id == instance._id).fill(instance);
        }
        Debug.Log ("fill links ");
        foreach(ElsatorLink instance in links){
            _links.FirstOrDefault(m => m._id == instance._id).fill(instance);
        }
        Debug.Log ("fill hotspot ");
        foreach(ElsatorHotspot instance in hotspots){
            _hotspots.FirstOrDefault(m => m._id == instance._id).fill(instance);
        }
        Debug.Log ("fill actions ");
        foreach(ElsatorAction instance in actions){
            _actions.FirstOrDefault(m => m._id == instance._id).fill(instance);
        }
        Debug.Log ("fill inputs ");
        foreach(ElsatorInput instance in inputs){
            _inputs.FirstOrDefault(m => m._id == instance._id).fill(instance);
        }
        Debug.Log ("fill brandings ");
        foreach(ElsatorBranding instance in brandings){
            _brandings.FirstOrDefault(m => m._id == instance._id).fill(instance);
        }
        Debug.Log ("fill folders ");
        foreach(ElsatorFolder instance in folders){
            _folders.FirstOrDefault(m => m._id == instance._id).fill(instance);
        }
        Debug.Log ("media ");

        // Removals are collected first and applied after the loop because removing from medias
        // while enumerating it would throw. This must also come before the rendition step, which
        // reads media.file._id.
        List<ElsatorMedia> remove_medias = new List<ElsatorMedia>();
        foreach(ElsatorMedia media in medias){
            if(media.file == null){
                remove_medias.Add(media);
            }
        }
        foreach(ElsatorMedia media in remove_medias){
            medias.Remove(media);
        }

        foreach (ElsatorMedia media in medias) {
            // A file counts as a rendition of this media when its parent equals the media's file
            // _id and its rendition_id contains the media's panoramic value.
            foreach (ElsatorFile file in files.Where(f => f.parent == media.file._id && f.rendition_id.Contains(media.panoramic))) {
                media.renditions.Add (file);
            }
            Debug.Log ("media.renditions.Count: " + media.renditions.Count);
            if (media.destination != null) {
                // Swaps the parsed copy for the instance in medias; a destination whose media was
                // removed or never listed becomes null.
                media.destination = medias.FirstOrDefault(m => m._id == media.destination._id);
            }
        }

        Debug.Log ("hotspot ");
        foreach(ElsatorHotspot hotspot in hotspots){
            if(hotspot.media != null){
                hotspot.media = medias.FirstOrDefault(m => m._id == hotspot.media._id);
            }
        }

        Debug.Log ("link ");
        foreach(ElsatorLink link in links){
            // If link.media resolves to null because that media was removed, the else-if guard
            // skips get_next and a missing destination stays null.
            if(link != null && link.media != null){
                link.media = medias.FirstOrDefault(m => m._id == link.media._id);
                if(link.destination != null){
                    link.destination = medias.FirstOrDefault(m => m._id == link.destination._id);
                }else if(link.media != null){
                    // With no explicit destination, the link leads to whatever link.media.get_next
                    // returns.
                    link.destination = link.media.get_next();
                }
            }
        }

        Debug.Log ("action ");
        foreach(ElsatorAction action in actions){
            if(action.media != null){
                action.media = medias.FirstOrDefault(m => m._id == action.media._id);
            }
        }

        Debug.Log ("input ");
        foreach(ElsatorInput input in inputs){
            // Same resolution as for links: an explicit destination first, otherwise the media's
            // next one.
            if(input != null && input.media != null){
                input.media = medias.FirstOrDefault(m => m._id == input.media._id);
                if(input.destination != null){
                    input.destination = medias.FirstOrDefault(m => m._id == input.destination._id);
                }else if(input.media != null){
                    input.destination = input.media.get_next();
                }
            }
        }
        Debug.Log ("branding ");

        // Cleared first so that running post_initialize again does not duplicate entries.
        before_brandings.Clear ();
        // Only level-50 brandings that are not removed become top-level, in ascending order.
        // Children are brandings whose non-empty parent equals this _id, except level 62, and
        // their removed flag is not checked.
        foreach(ElsatorBranding branding in brandings.Where(b => b.branding_level_id == 50 && b.removed == false).OrderBy(bb => bb.order)){
            before_brandings.Add (branding);
            Debug.Log ("branding: " + branding.template_level_id+" order=>"+branding.order);
            // Replaced rather than appended to, so each run starts with an empty child list.
            branding.children = new List<ElsatorBranding>();
            foreach(ElsatorBranding child_branding in brandings.Where(cb => cb.parent != string.Empty && cb.parent == branding._id)){
                if (child_branding.branding_level_id == 62) {
                } else {
                    branding.children.Add (child_branding);
                    Debug.Log ("  - " + branding.children.Count+" : " + child_branding.contents_path);
                }
            }
        }

        Debug.Log ("before branding " + before_brandings.Count);
        
        post_initialize_brandings();

        initialized = true;
        Debug.Log ("post_initialize completed");
    }

    /// <summary>
    /// Copies three branding values into Core settings; each getter receives a key and the default
    /// to use when no value applies (true, false and 0).
    /// </summary>
    private void post_initialize_brandings() {
        Core.get_instance().display_circle_by_default = ElsatorBranding.get_bool(106, true);
        Core.get_instance().display_circle_center = ElsatorBranding.get_bool(107, false);
        Core.get_instance().stereo_distance = ElsatorBranding.get_float(176, 0);
    }

    /// <summary>
    /// Never asks on GearVR or when allow_career_network is set; otherwise asks when any folder or
    /// branding still needs a download.
    /// </summary>
    public bool dialog_required() {

        if (Core.get_instance().is_gearvr()) {
            return false;
        }
        if (Core.get_instance().cache_file_manager.allow_career_network) {
            return false;
        }

        return download_required().required;
    }

    /// <summary>
    /// Merges the request of each folder and each branding into one. Both next and cancel fire
    /// on_home, so the user returns home whether they download or not.
    /// </summary>
    public CacheFileRequest download_required() {

        CacheFileRequest request = new CacheFileRequest();

        foreach (ElsatorFolder folder in folders) {
            request.merge(folder.download_required());
        }

        foreach (ElsatorBranding branding in brandings) {
            request.merge(branding.download_required());
        }

        request.next_callback = delegate() {
            EventManager.get_instance().execute("on_home", null);
        };

        request.cancel_callback = delegate() {
            EventManager.get_instance().execute("on_home", null);
        };


        return request;
    }

    /// <summary>
    /// Only a dynamic app that is online checks its files; offline or non-dynamic apps skip this.
    /// </summary>
    private void post_files()
    {
        if (Core.get_instance().is_dynamic() && Core.get_instance().is_offline() == false)
        {
            Debug.Log("post_files this app is dynamic");
            ensure_files();
        }

    }

    /// <summary>
    /// Calls ensure_existence on each entry, so files must already be loaded.
    /// </summary>
    public void ensure_files()
    {
        Debug.Log("ensure_files");
        foreach (ElsatorFile file in files)
        {
            file.ensure_existence();
        }
    }

    /// <summary>
    /// Loads only the level lookup tables; content comes from one of the init_customizes methods.
    /// </summary>
    public void init() {
        init_levels();
    }

    /// <summary>
    /// Created on the first call and the same instance is returned afterwards, so both load paths
    /// fill the same lists.
    /// </summary>
    public static DataManager get_instance() {
        if (instance == null) {
            instance = new DataManager();
        }
        return instance;
    }

    /// <summary>
    /// Each table comes from a resource JSON under Levels named after its type; post_initialize
    /// does not touch these lists.
    /// </summary>
    public void init_levels() {
        aws_levels = simple_json.JsonFill.create_from_resource<System.Collections.Generic.List<ElsatorAwsLevel>>("Levels/ElsatorAwsLevel");
        branding_levels = simple_json.JsonFill.create_from_resource<System.Collections.Generic.List<ElsatorBrandingLevel>>("Levels/ElsatorBrandingLevel");
        category_levels = simple_json.JsonFill.create_from_resource<System.Collections.Generic.List<ElsatorCategoryLevel>>("Levels/ElsatorCategoryLevel");
        color_levels = simple_json.JsonFill.create_from_resource<System.Collections.Generic.List<ElsatorColorLevel>>("Levels/ElsatorColorLevel");
        dialog_levels = simple_json.JsonFill.create_from_resource<System.Collections.Generic.List<ElsatorDialogLevel>>("Levels/ElsatorDialogLevel");
        error_levels = simple_json.JsonFill.create_from_resource<System.Collections.Generic.List<ElsatorErrorLevel>>("Levels/ElsatorErrorLevel");
        feature_levels = simple_json.JsonFill.create_from_resource<System.Collections.Generic.List<ElsatorFeatureLevel>>("Levels/ElsatorFeatureLevel");
        font_levels = simple_json.JsonFill.create_from_resource<System.Collections.Generic.List<ElsatorFontLevel>>("Levels/ElsatorFontLevel");
        font_size_levels = simple_json.JsonFill.create_from_resource<System.Collections.Generic.List<ElsatorFontSizeLevel>>("Levels/ElsatorFontSizeLevel");
        grade_levels = simple_json.JsonFill.create_from_resource<System.Collections.Generic.List<ElsatorGradeLevel>>("Levels/ElsatorGradeLevel");
        link_levels = simple_json.JsonFill.create_from_resource<System.Collections.Generic.List<ElsatorLinkLevel>>("Levels/ElsatorLinkLevel");
        location_levels = simple_json.JsonFill.create_from_resource<System.Collections.Generic.List<ElsatorLocationLevel>>("Levels/ElsatorLocationLevel");
        platform_levels = simple_json.JsonFill.create_from_resource<System.Collections.Generic.List<ElsatorPlatformLevel>>("Levels/ElsatorPlatformLevel");
        scene_levels = simple_json.JsonFill.create_from_resource<System.Collections.Generic.List<ElsatorSceneLevel>>("Levels/ElsatorSceneLevel");
        setting_levels = simple_json.JsonFill.create_from_resource<System.Collections.Generic.List<ElsatorSettingLevel>>("Levels/ElsatorSettingLevel");
        sidebar_levels = simple_json.JsonFill.create_from_resource<System.Collections.Generic.List<ElsatorSidebarLevel>>("Levels/ElsatorSidebarLevel");
        template_levels = simple_json.JsonFill.create_from_resource<System.Collections.Generic.List<ElsatorTemplateLevel>>("Levels/ElsatorTemplateLevel");
        tutorial_levels = simple_json.JsonFill.create_from_resource<System.Collections.Generic.List<ElsatorTutorialLevel>>("Levels/ElsatorTutorialLevel");

    }



}
