/*
 * Turns the active service's dotted ApiVersion text into a number: 6, or 5 when isUpdate, for
 * servers at 9.7 or later, and 5 or 4 for older ones.
 */
using System;
using iService.Models;

namespace iService.Helpers
{
    public static class ApiVersion
    {
        public static double Get(bool isUpdate = false)
        {
            // Needs at least two numeric dot-separated parts; "9.6.2" gives 9 and 6, so it is not
            // modern.
            var apiVersion = StaticData.Instance.ActiveServiceInfo.ApiVersion.Split(Convert.ToChar("."));
            int majorVersion = int.Parse(apiVersion[0]);
            int minorVersion = int.Parse(apiVersion[1]);
            
            var isModern = (majorVersion >= 10 || (majorVersion >= 9 && minorVersion >= 7));

            if(!isModern) //Prior to 9.7
                return isUpdate ? 4 : 5;
            else
                return isUpdate ? 5 : 6;
        }
    }
}
