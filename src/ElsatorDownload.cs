/*
 * Download panel for a hotspot's files, built hidden in the same way as the dialog. open hands the
 * request's URLs to the cache file manager and shows the panel if any file must be fetched.
 * Completion and progress callbacks update shared fields. update, which the hotspot calls from its
 * own update, refreshes the slider and text and, once completed is set, closes the panel and calls
 * on_next. Cancel stops those URLs and calls on_cancel.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class ElsatorDownload
{
    /// <summary>
    /// Set from the request in open; downloaded_urls is only ever appended to, so its count carries
    /// across opens.
    /// </summary>
    private List<string> urls = new List<string>();
    private List<string> downloaded_urls = new List<string>();

    Vector3 position = Vector3.zero;

    GameObject opened;

    Slider download_slider;
    Text text;
    
    Action on_next;
    Action on_cancel;

    /// <summary>
    /// The count returned by cache_file_manager.start; completion is judged against it, not against
    /// urls.Count.
    /// </summary>
    int urls_count_to_download;
    float progress;
    bool completed;
    /// <summary>
    /// Makes update run the completion step once; nothing resets it, so it runs at most once per
    /// instance.
    /// </summary>
    bool completed_executed;

    public ElsatorDownload ()
    {
    }

    public ElsatorDownload (float u, float v, GameObject parent)
    {
        init (u, v, parent);
    }

    private void init (float u, float v, GameObject parent) {
        position = CardboardUtils.uv_to_spherical (400, u, v);
        create (position, parent);
    }

    public void open (CacheFileRequest request, Action on_next, Action on_cancel )
    {
        Debug.Log ("ElsatorDownload.open() " + request.debug_print ());

        this.on_next = on_next;
        this.on_cancel = on_cancel;

        // When the panel is already visible, only the callbacks change and no new download starts.
        if (opened != null && opened.activeSelf == false) {
            urls = request.urls;

            urls_count_to_download =  Core.get_instance().cache_file_manager.start(urls, on_completed, on_progress);
            if (urls_count_to_download > 0) {
                opened.SetActive (true);
            } else {
                // With nothing to fetch, the panel stays hidden and the next update calls on_next.
                completed = true;
            }
        }
    }

    public void close ()
    {
        if (opened != null) {
            opened.SetActive (false);
        }
    }

    void on_completed (string url)
    {
        downloaded_urls.Add (url);
        Debug.Log ("count " + downloaded_urls.Count + ":" + urls_count_to_download);

        // Uses >= rather than ==, so extra callbacks cannot skip completion.
        if (downloaded_urls.Count >= urls_count_to_download) {
            completed = true;
        }
     }

    void on_progress (string url, float progress) {
        // Only the latest reported value is kept, whichever URL sent it.
        this.progress = progress;
    }

    private void update_ui ()
    {
        if (opened != null && opened.activeSelf) {

            if (download_slider != null) {
                download_slider.value = this.progress;
            }

            if (text != null) {
                int total = urls.Count;
                // Shows the file in progress: with 3 URLs and 1 done it reads 2, and when all 3
                // are done the 4 is clamped to 3.
                int current = downloaded_urls.Count + 1;
                if (current > total) {
                    current = total;
                }
                // Truncated, so a progress of 0.456 shows 45.
                int percent = (int)(this.progress * 100f);

                text.text = ElsatorBranding.get_text(89)
                    .Replace("{{total_count}}", total.ToString() )
                    .Replace("{{count}}", current.ToString() )
                    .Replace("{{percent}}", percent.ToString() );
            }
        }    
    }

    public void update () {
        update_ui ();

        // Completion is handled here rather than in the callback, so closing and on_next happen
        // within update's call.
        if (completed && completed_executed == false) {
            completed_executed = true;

            this.close ();

            if (on_next != null) {
                Debug.Log ("on_next");
                on_next ();
            }
        }
    }

    public bool should_ask_download () {
        return true;
    }

    private void create (Vector3 position, GameObject parent)
    {
        GameObject prefab = Resources.Load ("Prefabs/StickDownload") as GameObject;
        opened = UnityEngine.Object.Instantiate (prefab, position, Quaternion.identity) as GameObject;
          
        opened.transform.SetParent (parent != null ? parent.transform : null);
        opened.transform.localPosition = position;
        opened.transform.LookAt (Camera.main.transform.position);

        FocusButtonBehaviour behaviourNo = opened.transform.FindChild ("ButtonNo").gameObject.GetComponent<FocusButtonBehaviour> ();
        if (behaviourNo != null) {
            
            behaviourNo.on_pressed_action = (GameObject go) => {
                on_download_cancel();
            };

            Button buttonNo = behaviourNo.gameObject.GetComponentInChildren<Button>();
            buttonNo.gameObject.SetInstance<ElsatorDownload>(this);
        }

        GameObject download_slider_object = opened.transform.FindChild ("download_slider").gameObject;        
        if (download_slider_object != null) {
            download_slider = download_slider_object.GetComponent<Slider> ();
            download_slider.value = 0;
        } else {
            Debug.LogError("download_slider_object is null");
        }

        text = opened.transform.FindChild("Text").gameObject.GetComponent<Text>();

        if (text != null) {
            // The placeholders read "-" until the first update after the panel opens.
            text.text = ElsatorBranding.get_text(89).Replace("{{total_count}}", "-")
                .Replace("{{count}}", "-" )
                .Replace("{{percent}}", "-" );
        } else {
            Debug.LogError("text is null");
        }

        opened.SetActive (false);
    }

    private void on_download_cancel ()
    {
        // Cancels the URLs passed in open, then hides the panel and calls on_cancel.
        Core.get_instance().cache_file_manager.cancel (urls);
        this.close ();
        if (on_cancel != null) {
            on_cancel ();
        }
    }

    public void on_focus_button_pressed (GameObject go)
    {
        on_download_cancel ();
    }

    public void destroy ()
    {
        if (opened != null) {
            UnityEngine.Object.Destroy (opened);
            opened = null;
        }
    }
}
