/*
 * Strips diacritics from text and builds the app's Android deep-link URI for a dictionary page.
 * Both methods are stateless.
 */
using System;
using Android.Net;
using System.Text;
using System.Globalization;
using Gardaria.MobiDic.Common;
using Gardaria.MobiDic.Utils;
using Gardaria.Core;

[assembly: Xamarin.Forms.Dependency(typeof(Gardaria.MobiDic.Droid.Platform.PlatformUtils_Android))]

namespace Gardaria.MobiDic.Droid.Platform
{
	public class PlatformUtils_Android : IPlatformUtils
	{
		public string RemoveDiacritics(string text) 
		{
		    // FormD splits an accented letter into its base letter and combining marks; for
		    // example, "é" becomes "e" plus U+0301.
		    var normalizedString = text.Normalize(NormalizationForm.FormD);
		    var stringBuilder = new StringBuilder();

		    foreach (char c in normalizedString)
		    {
		        // Only non-spacing marks are dropped. Spacing and enclosing marks are kept.
		        if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
		            stringBuilder.Append(c);
		    }
		    // Recomposes what is left, so the output is in composed form.
		    return stringBuilder.ToString().Normalize(NormalizationForm.FormC);
		}

		public static Android.Net.Uri GetPageUri(PageInfo pageInfo) 
		{
		    // The URI is made of the package name, an empty segment, "go" and the head word. The
		    // path therefore has an empty part between the package and "go".
		    return Android.Net.Uri.Parse (String.Format("android-app://{0}/{1}/{2}/{3}", AutoBuild.AndroidAppConfig.AndroidPackageName, "",
		        "go", pageInfo.GetHeadWord()));
		}
	}
}
