/*
 * Android permission service registered for two IPermission interfaces. It lets shared code ask
 * whether the camera, external storage and internet permissions are granted, and request the
 * missing ones. Each check compares ContextCompat.CheckSelfPermission, run against the application
 * context, with Granted. The camera is treated as granted below API 23, where runtime permissions
 * do not exist.
 */
using System.Collections.Generic;
using Android;
using Android.App;
using Android.OS;
using Xamarin.Forms;
using Android.Content;
using Xamarin.Forms.Platform.Android;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using ElementCapture.Services;

[assembly: Xamarin.Forms.Dependency(typeof(ElementCapture.Droid.Permission))]

namespace ElementCapture.Droid {
    public class Permission : IPermission, BribeRa.Services.IPermission {
        public Permission() {

        }

        public bool IsCameraAllowed() {
            // Below Marshmallow, permissions are granted at install time, so the camera check
            // returns true without asking the system.
            if(Build.VERSION.SdkInt < BuildVersionCodes.M) {
                return true;
            }
            return ContextCompat.CheckSelfPermission(
                Android.App.Application.Context,
                Manifest.Permission.Camera) == Android.Content.PM.Permission.Granted;
        }

        /// <summary>
        /// Unlike the camera check, this one and the internet check take no API-level shortcut and
        /// always ask ContextCompat.
        /// </summary>
        public bool IsExternalStorageAllowed() {
            return ContextCompat.CheckSelfPermission(
                Android.App.Application.Context,
                Manifest.Permission.WriteExternalStorage) == Android.Content.PM.Permission.Granted;
        }

        public bool IsInternetAllowed() {
            return ContextCompat.CheckSelfPermission(
                Android.App.Application.Context,
                Manifest.Permission.Internet) == Android.Content.PM.Permission.Granted;
        }

        public void CheckPermissions(Android.Content.Context context) {
            // All permissions not yet granted are collected so they can be requested in one call.
            // For example, if only the camera is missing, the array holds just that one entry.
            List<string> missingPermissions = new List<string>();
            if(ContextCompat.CheckSelfPermission(
                Android.App.Application.Context,
                Manifest.Permission.WriteExternalStorage) != Android.Content.PM.Permission.Granted) {
                missingPermissions.Add(Manifest.Permission.WriteExternalStorage);
            }
            if(ContextCompat.CheckSelfPermission(
                Android.App.Application.Context,
                Manifest.Permission.Internet) != Android.Content.PM.Permission.Granted) {
                missingPermissions.Add(Manifest.Permission.Internet);
            }
            if(Build.VERSION.SdkInt >= BuildVersionCodes.M) {
                if(ContextCompat.CheckSelfPermission(
                    Android.App.Application.Context,
                    Manifest.Permission.Camera) != Android.Content.PM.Permission.Granted) {
                    missingPermissions.Add(Manifest.Permission.Camera);
                }
            }
            // Nothing is requested when every permission is already granted.
            if(missingPermissions.Count > 0) {
                // Request code 1 identifies this batch in the activity's permission-result
                // callback. The user's answer arrives asynchronously, so this method returns
                // before the user responds.
                ActivityCompat.RequestPermissions(context.GetActivity(), missingPermissions.ToArray(), 1);
            }


        }
    }
}
