/*
 * An LruCache that weighs each entry by its bitmap memory in kilobytes, so the size passed to the
 * constructor acts as a kilobyte budget. SizeOf reaches the bitmap behind a BitmapDrawable or a
 * raw Bitmap and measures it through JNI calls. It uses fixed weights for any other value and for
 * any measurement that throws.
 */
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.Util;
using Gardaria.Commons.Log;
using System;

namespace Gardaria.Games.Shared
{
    public class MemoryLimitedLruCache : LruCache
    {
        public MemoryLimitedLruCache(int size) : base(size)
        {
        }

        protected override int SizeOf(Java.Lang.Object key, Java.Lang.Object value)
        {
            try
            {
                var valueHandle = default(IntPtr);
                var bitmapDrawable = value as BitmapDrawable;
                if (bitmapDrawable != null)
                {
                    var bitmap = bitmapDrawable.Bitmap;
                    if (bitmap != null)
                        valueHandle = bitmap.Handle;
                }
                else
                {
                    // A value that is neither a BitmapDrawable nor a Bitmap weighs 1, so non-image
                    // entries still use up a little of the budget.
                    var bitmap = value as Bitmap;
                    if (bitmap != null)
                        valueHandle = value.Handle;
                    else
                        return 1; // value is not an image?
                }

                IntPtr klass = JNIEnv.FindClass("android/graphics/Bitmap");
                int bitmapSize;
                try
                {
                    // From API 12 on, getByteCount gives the size directly. Older versions
                    // multiply the row stride by the height, e.g. 400 bytes per row times 100 rows
                    // gives 40,000 bytes.
                    if (Build.VERSION.SdkInt >= BuildVersionCodes.HoneycombMr1)
                    {
                        var method = JNIEnv.GetMethodID(klass, "getByteCount", "()I");
                        bitmapSize = JNIEnv.CallIntMethod(valueHandle, method);
                    }
                    else
                    {
                        var rowBytesMethod = JNIEnv.GetMethodID(klass, "getRowBytes", "()I");
                        var heightMethod = JNIEnv.GetMethodID(klass, "getHeight", "()I");
                        var rowBytes = JNIEnv.CallIntMethod(valueHandle, rowBytesMethod);
                        var height = JNIEnv.CallIntMethod(valueHandle, heightMethod);
                        bitmapSize = rowBytes * height;
                    }
                }
                finally
                {
                    // Releases the class reference from FindClass even when one of the JNI calls
                    // throws.
                    JNIEnv.DeleteGlobalRef(klass);
                }

                // Integer division truncates: 40,000 bytes becomes 39, and a bitmap under 1,024
                // bytes weighs 0.
                return bitmapSize / 1024;
            }
            catch (Exception e)
            {
                Logger.Error(e);
                // Any failure weighs the entry as 100 KB instead of leaving it out of the size
                // accounting.
                return 100;
            }
        }

        protected override void EntryRemoved(bool evicted, Java.Lang.Object key, Java.Lang.Object oldValue, Java.Lang.Object newValue)
        {
            base.EntryRemoved(evicted, key, oldValue, newValue);
        }
    }
}
