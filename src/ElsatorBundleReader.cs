using UnityEngine;

/// <summary>
/// A bundle read with reader lists (ElsatorBundle's mirror), to fill the models of the same bundle.
/// </summary>
public class ElsatorBundleReader
{
    public string _id = string.Empty;

    public ElsatorBundleReaderData data;
}
