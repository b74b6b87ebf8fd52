/*
 * Serves the asset file agconnect-services.json as a stream when the base LazyInputStream calls
 * Get. If opening the asset throws, Get returns null instead.
 */
using System;
using System.IO;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using Com.Galvorio.Agconnect.Config;

namespace ElneRen.Droid
{
	public class HmsLazyInputStream : LazyInputStream
	{
		public HmsLazyInputStream(Context context) : base(context)
		{

		}

		public override Stream Get(Context context)
		{
			try
			{
				return context.Assets.Open("agconnect-services.json");
			}
			catch (Exception)
			{
				return null;
			}
		}
	}
}
