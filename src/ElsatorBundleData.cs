/*
 * A plain container that holds the bundle's content lists by kind (media, hotspots, links,
 * actions, inputs, brandings, files, folders and effects) and has no logic.
 */
using UnityEngine;
using System.Runtime.CompilerServices;
using System.Collections.Generic;

public class ElsatorBundleData
{
    public List<ElsatorMedia> medias;
    public List<ElsatorHotspot> hotspots;
    public List<ElsatorLink> links;
    public List<ElsatorAction> actions;
    public List<ElsatorInput> inputs;
    public List<ElsatorBranding> brandings;
    public List<ElsatorFile> files;
    public List<ElsatorFolder> folders;
    public List<ElsatorEffect> effects;
}
