/*
 * Caps concurrent HTTP requests with a semaphore sized to maxConcurrent. Each request method
 * blocks the calling thread in WaitOne until a slot is free, and a continuation releases the slot
 * once the request's task completes. Post returns without waiting for the response, while Get
 * blocks until the stream is available.
 */
using System.Collections.Generic;
using System.IO;
using ModernHttpClient;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System;
using Gardaria.Commons.Storage;
using System.Threading;

namespace Gardaria.Commons.Utilities
{
    public class ThrottledHttp: IDisposable {
	
		Semaphore throttle;
		public ThrottledHttp(int maxConcurrent)
		{
			throttle = new Semaphore(maxConcurrent, maxConcurrent);
		}

        public void Post(string uri, string content)
        {
            throttle.WaitOne();
            new HttpClient(new NativeMessageHandler ()).PostAsync(uri, new StringContent(content)).ContinueWith((task) => {
                throttle.Release();
            });
        }

		public void Post(string uri, IEnumerable<KeyValuePair<string, string>> content)
		{
			throttle.WaitOne();
			var client = new HttpClient(new NativeMessageHandler ());

            // URIs of 32767 characters or more are dropped without a request, after the slot taken
            // above is released.
            if (uri.Length >= 32767)
            {
                throttle.Release();
                return;
            }
            client.PostAsync(uri, new FormUrlEncodedContent (content)).ContinueWith((task) => {
				throttle.Release();
			});
		}
			
		public Stream Get(Uri uri)
		{
			throttle.WaitOne();
			var client = new HttpClient(new NativeMessageHandler ());
			return client.GetStreamAsync(uri).ContinueWith((task) => {
				// Released before Result is read, so a failed request still frees its slot; its
				// error then surfaces as an AggregateException.
				throttle.Release();
				return task.Result;
			}).Result;
		}

		public Task<string> GetStringAsync(Uri uri)
		{
        	throttle.WaitOne();
        	var client = new HttpClient(new NativeMessageHandler ());
        	return client.GetStringAsync (uri).ContinueWith((task) => {
				throttle.Release();
				string str = task.Result;
				client.Dispose();
				return str;
			});
        }
		

		public void Dispose()
		{
			throttle.Dispose ();
		}
    }
}
