using UnityEngine;

/// <summary>
/// A bundle read with reader lists (ElsatorBundle's mirror), to fill the models of the same bundle.
/// </summary>
public class ElsatorBundleReader
{
    public string _id = string.Empty;
    public string version_timestamp = string.Empty;
    public string version_viewer = string.Empty;
    public string version_app = string.Empty;

    public ElsatorBundleReaderData data;
}
