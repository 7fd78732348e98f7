using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ElsatorBundleData's mirror with reader lists; files have no reader.
/// </summary>
public class ElsatorBundleReaderData
{
    public List<ElsatorMediaReader> medias;
    public List<ElsatorHotspotReader> hotspots;
    public List<ElsatorLinkReader> links;
    public List<ElsatorActionReader> actions;
    public List<ElsatorInputReader> inputs;
    public List<ElsatorBrandingReader> brandings;
    public List<ElsatorFolderReader> folders;
    public List<ElsatorEffectReader> effects;
}
