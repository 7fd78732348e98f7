/*
 * Checks, inside a running scene, that calls out to the device side land where the tests can read
 * them: the picture page's gallery, conversion reports, immersive mode, a link's analytics hit and
 * the head tracker's motion. Each test holds its Run in a using block, so it is disposed even when
 * an assertion fails, and drives it through run.cmd. The tracker test feeds gyro and accelerometer
 * values stage by stage and checks the rotation after each stage.
 */
using System;
using System.Diagnostics;
using System.Threading;
using UnityEngine;
using Xunit;

public class DeviceTests
{
	[Fact]
	public void the_picture_page_opens_the_gallery ()
	{
		using (Run run = new Run ("elsator_picture")) {
			run.cmd ("press on_picture");
			Assert.Single (com.elravex.intentplugin.IntentPlugin.galleries_opened);
		}
	}

	[Fact]
	public void conversion_reports_and_immersive_mode_reach_the_android_side ()
	{
		using (Run run = new Run ("empty")) {
			GoogleConversionTrackingUtils.report_with_conversion_id ("123456789", "label_x", "1.00", true);
			// Assert.Single checks that exactly one report arrived and returns it, so the joined
			// string shows the four arguments in order, with the bool written as True.
			Assert.Equal ("123456789 label_x 1.00 True", Assert.Single (com.google.ads.conversiontracking.AdWordsConversionReporter.reports));
			run.cmd ("add ImmersiveModeInitializer");
			Assert.Single (ImmersiveMode.activities);
		}
	}

	[Fact]
	public void a_link_press_sends_its_screen_view_with_the_class_name_and_version ()
	{
		Server.start ();
		using (Run run = new Run ("elsator_home", s => s ["version_app"] = "7.7.7-device")) {
			// gazing at the lobby's link until it fills presses it
			run.cmd ("press on_start_vr", "frames 3", "look 25 50", "wait 2.3");
			string hit = "analytics: page=link tid=UA-00000000-0 version=7.7.7-device";
			// The hit arrives asynchronously: 40 polls at 50 ms wait about 2 s at most before the
			// assertion below reports a miss.
			for (int i = 0; i < 40 && !Server.printed ().Contains (hit); i++) {
				Thread.Sleep (50);
			}
			Assert.Contains (hit, Server.printed ());
		}
	}

	[Fact]
	public void the_tracker_turns_by_rate_times_time_about_the_gyro_axis_and_gravity_pulls_it_level ()
	{
		using (Run run = new Run ("empty")) {
			run.cmd ("gyro 0 0 0", "accel 0 0 0", "add CardboardEKFTracker", "frames 2");
			Transform t = GameObject.Find ("CardboardEKFTracker").transform;
			// no gravity read yet: the filter starts face down, so the object looks straight up
			Assert.InRange (Vector3.Angle (t.rotation * Vector3.forward, Vector3.up), 0, 2);

			// held upright: pulled level within a few time constants
			run.cmd ("accel 0 -9.8 0", "wait 1.5");
			Assert.InRange (Vector3.Angle (t.rotation * Vector3.up, Vector3.up), 0, 6);
			Assert.InRange (Vector3.Angle (t.rotation * Vector3.forward, Vector3.forward), 0, 6);

			// The rotation is measured relative to this level pose, so turn holds only what the
			// gyro stage adds.
			Quaternion level = t.rotation;
			// The expected angle is rate times the real time the wait took: at 0.5 rad/s over 1.0
			// s that is 0.5 rad, allowed within 0.06 either way.
			Stopwatch watch = Stopwatch.StartNew ();
			run.cmd ("gyro 0 0.5 0", "wait 1");
			double seconds = watch.Elapsed.TotalSeconds;
			run.cmd ("gyro 0 0 0", "frames 1");
			Quaternion turn = Quaternion.Inverse (level) * t.rotation;
			// For a unit quaternion w is cos(angle/2); Abs covers -q being the same rotation, and
			// Min stops rounding just above 1 from making Acos return NaN.
			double angle = 2 * Math.Acos (Math.Min (1, Math.Abs (turn.w)));
			Assert.InRange (angle, 0.5 * seconds - 0.06, 0.5 * seconds + 0.06);
			// The axis is (x, y, z) divided by sin(angle/2), so a y share near 1 means the turn is
			// about the gyro's y axis alone.
			Assert.InRange (Math.Abs (turn.y) / Math.Sin (angle / 2), 0.99, 1.01);

			// the turn is about the vertical: gravity leaves it be
			Vector3 forward = t.rotation * Vector3.forward;
			// Gravity stays on with no rate for half a second, so any change in forward could only
			// come from the gravity correction.
			run.cmd ("wait 0.5", "accel 0 0 0");
			Assert.InRange (Vector3.Angle (forward, t.rotation * Vector3.forward), 0, 1);
			Assert.InRange (Vector3.Angle (t.rotation * Vector3.up, Vector3.up), 0, 6);

			// stopped, it holds still while the head turns
			t.GetComponent<CardboardEKFTracker> ().stop_tracking ();
			Quaternion stopped = t.rotation;
			run.cmd ("gyro 0 0.5 0", "wait 0.3");
			// Exact equality rather than a tolerance: once tracking stops, the rotation must not
			// change at all.
			Assert.Equal (stopped, t.rotation);
		}
	}
}
