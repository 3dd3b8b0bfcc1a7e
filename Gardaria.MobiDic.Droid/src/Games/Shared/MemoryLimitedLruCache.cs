/*
 * Holds an LRU cache whose capacity is counted in kilobytes of bitmap memory rather than in
 * entries. SizeOf asks the Java Bitmap for its byte size over JNI, so the number given to the
 * constructor is a kilobyte budget. Values that are not bitmaps count as 1, and any failure while
 * measuring counts as 100.
 */
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.Util;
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
                IntPtr bitmapHandle = IntPtr.Zero;

                // A BitmapDrawable is measured by the bitmap it wraps, and a raw Bitmap by its own
                // handle.
                if (value is BitmapDrawable)
                {
                    Bitmap bitmap = ((BitmapDrawable)value).Bitmap;
                    if (bitmap != null)
                    {
                        bitmapHandle = bitmap.Handle;
                    }
                    bitmap = null;
                }
                else if (value is Bitmap)
                {
                    bitmapHandle = value.Handle;
                }
                else
                {
                    return 1;
                }

                IntPtr bitmapClass = JNIEnv.FindClass("android/graphics/Bitmap");
                int size;
                // getByteCount exists from API 12 on. Older versions compute rowBytes × height,
                // which is how getByteCount gets its figure.
                if (Build.VERSION.SdkInt >= BuildVersionCodes.HoneycombMr1)
                {
                    IntPtr method = JNIEnv.GetMethodID(bitmapClass, "getByteCount", "()I");
                    size = JNIEnv.CallIntMethod(bitmapHandle, method);
                }
                else
                {
                    IntPtr rowBytesFunc = JNIEnv.GetMethodID(bitmapClass, "getRowBytes", "()I");
                    IntPtr heightFunc = JNIEnv.GetMethodID(bitmapClass, "getHeight", "()I");
                    size = JNIEnv.CallIntMethod(bitmapHandle, rowBytesFunc);
                    size *= JNIEnv.CallIntMethod(bitmapHandle, heightFunc);
                }

                // FindClass returns a global reference, so it is released once the size is known.
                JNIEnv.DeleteGlobalRef(bitmapClass);
                // Example: a bitmap with 2048 row bytes and height 512 is 1,048,576 bytes,
                // returned as 1024. Because of integer division, a bitmap under 1024 bytes weighs
                // 0.
                return size / 1024;
            }
            catch (Exception exc)
            {
                Commons.Log.Logger.Error(exc);
                // A fixed charge of 100 KB, so an entry that can't be measured still uses up part
                // of the budget.
                return 100;
            }
        }

        protected override void EntryRemoved(bool evicted, Java.Lang.Object key, Java.Lang.Object oldValue, Java.Lang.Object newValue)
        {
            base.EntryRemoved(evicted, key, oldValue, newValue);
        }
    }
}
