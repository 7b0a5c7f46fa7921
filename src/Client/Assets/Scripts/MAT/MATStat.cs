/*
 * Keeps the UTC long date string of the last open in track_info.txt under the persistent data path
 * and sets the daily-first-login flag from it. When the stored first line differs from today's
 * date, the file is rewritten and DAILY_FIRST_OPEN is sent to three tracking classes. When the
 * file is missing, it is created and the flag set, but no event is sent.
 */
using System;



using UnityEngine;

using System.IO;



public class MATStat : MonoBehaviour

{

	public static void InitMATStat( string user_id )

	{



	}



	public static void TrackAction(MATEvent mat_event)

	{



	}



	static bool isDailyFirstLogin = true;

	public static bool DailyFirstLogin()

	{

		return isDailyFirstLogin;

	}



	public static void TrackDailyFirstOpen()

	{



		string full_file_path = Util.GetPersistentDataPath() + "/track_info.txt";

		

		DirectoryInfo path_info = new DirectoryInfo(Util.GetPersistentDataPath());

		bool file_exist = true;

		if (!path_info.Exists)

		{

			path_info.Create();

		}



		FileInfo tmp_file_info = new FileInfo(full_file_path);

		if (!tmp_file_info.Exists) {

			file_exist = false;

		}



		if (file_exist) {

			TextReader tr = new StreamReader (full_file_path);

			string tmp_date = tr.ReadLine ();

			tr.Close ();



			string current_date = DateTime.UtcNow.ToLongDateString ();

			// The dates are compared as plain strings, so any difference in the stored text counts
			// as a new day.
			if (current_date != tmp_date) {

				TextWriter tw = new StreamWriter (full_file_path);

				tw.WriteLine (current_date);

				tw.Close ();



                KochavaUtil.TrackAction (MATEvent.DAILY_FIRST_OPEN);

                AppsFlyer.TrackAction (MATEvent.DAILY_FIRST_OPEN);

                FlurryStat.TrackFacebookEvent (MATEvent.DAILY_FIRST_OPEN);

				isDailyFirstLogin = true;

			} else {

				isDailyFirstLogin = false;

			}



		} else {

			TextWriter tw = new StreamWriter (full_file_path);

			tw.WriteLine (DateTime.UtcNow.ToLongDateString());

			tw.Close ();

			isDailyFirstLogin = true;

		}

	}

}
