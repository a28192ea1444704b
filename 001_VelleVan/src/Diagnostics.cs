/*
 * Sends a handled exception to App Center Crashes, tagged with the stored username and the app
 * version.
 */
using System;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using System.Collections.Generic;

namespace VelleVan
{
	public static class Diagnostics
	{
		public async static void ReportError(Exception ex,Dictionary<string,string> additional_parameters=null)
		{
			try{
				var stuid = await Filewrite.loadDataByKey("Username", "");
				if (additional_parameters==null){
					additional_parameters = new Dictionary<string, string>();
				}
				// Add throws if the caller already supplied "sid" or "version"; the empty catch
				// then swallows it, and nothing is reported.
				additional_parameters.Add("sid",stuid);
				additional_parameters.Add("version",MainProgram.appVersion);
                Crashes.TrackError(ex, additional_parameters);
			}catch(Exception){
			}
		}
	}
}
