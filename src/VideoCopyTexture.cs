/*
 * Each frame, while the source player is PAUSED or PLAYING and has a video texture, puts that
 * texture on this object's MeshRenderer material.
 */
using UnityEngine;

public class VideoCopyTexture : MonoBehaviour
{
	public MediaPlayerCtrl m_srcVideo;
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		if(m_srcVideo != null)
		{
			if(m_srcVideo.GetCurrentState() == MediaPlayerCtrl.MEDIAPLAYER_STATE.PAUSED ||
			   m_srcVideo.GetCurrentState() == MediaPlayerCtrl.MEDIAPLAYER_STATE.PLAYING)
			{
				// Comparing first means assignment happens only when the source texture changes.
				if( m_srcVideo.GetVideoTexture() != null &&
				   	this.transform.GetComponent<MeshRenderer>().material.mainTexture != m_srcVideo.GetVideoTexture() )
				{
					this.transform.GetComponent<MeshRenderer>().material.mainTexture = m_srcVideo.GetVideoTexture();
				}
			}
		}
	}
}
