using UnityEngine;
using System;
using System.Threading.Tasks;
using Amazon.Runtime;
using Amazon.S3;
using Amazon.S3.Model;

/// <summary>
/// Uploads files to the S3 bucket of the settings (s3_bucket at s3_url, path style, signed for
/// s3_region). Amazon Cognito's sign-in is stood in for by fixed anonymous credentials.
/// </summary>
public class AWSUtils
{
	private static AWSUtils instance = null;
	private AmazonS3Client client;
	private string bucket;

	private AWSUtils ()
	{
		Core core = Core.get_instance ();
		bucket = core.s3_bucket;
		AmazonS3Config config = new AmazonS3Config {
			ServiceURL = core.s3_url,
			ForcePathStyle = true,
			AuthenticationRegion = core.s3_region
		};
		client = new AmazonS3Client (new BasicAWSCredentials ("anonymous", "anonymous"), config);
	}

	public static AWSUtils get_instance ()
	{
		if (instance == null) {
			instance = new AWSUtils ();
		}
		return instance;
	}

	/// <summary>
	/// Starts the upload of local_path under key and returns at once (the caller runs in a frame);
	/// the returned task ends when the PUT has been answered, and the result is logged.
	/// </summary>
	public Task upload (string local_path, string key)
	{
		Debug.Log ("AWSUtils: upload " + local_path + " -> " + bucket + "/" + key);
		PutObjectRequest request = new PutObjectRequest {
			BucketName = bucket,
			Key = key.Replace ('\\', '/'),
			FilePath = local_path,
			UseChunkEncoding = false
		};
		return client.PutObjectAsync (request).ContinueWith (t => {
			Debug.Log ("AWSUtils: upload " + key + (t.IsFaulted ? " failed: " + t.Exception.GetBaseException ().Message : " done: " + t.Result.HttpStatusCode));
		});
	}
}
