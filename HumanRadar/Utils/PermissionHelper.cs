/*
 * Checks a Xamarin.Essentials permission, asks the user only when it isn't already granted, then
 * runs the success or failure callback.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace HumanRadar.Utils
{
    public static class PermissionHelper
    {
        private static async Task<PermissionStatus> CheckAndRequestPermissionAsync<T>(T permission)
            where T : Permissions.BasePermission
        {
            PermissionStatus status = await permission.CheckStatusAsync();
            if (status != PermissionStatus.Granted)
            {
                status = await permission.RequestAsync();
            }
            return status;
        }

        /// <summary>
        /// Being async void, the caller resumes at the first await and can't wait for the outcome;
        /// the status is logged after the callback runs.
        /// </summary>
        public static async void CheckPermission<T>(T permission, Action onSuccess, Action onFailed)
            where T : Permissions.BasePermission
        {
            var status = await CheckAndRequestPermissionAsync(permission);
            if (status == PermissionStatus.Granted)
            {
                onSuccess?.Invoke();
            }
            else
            {
                onFailed?.Invoke();
            }
            LogUtil.Log("Permission {0}", status);
        }
    }
}
