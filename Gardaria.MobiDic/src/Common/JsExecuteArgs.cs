/*
 * Holds a script to run and a callback that receives a string.
 */
using System;

namespace Gardaria.MobiDic.Common
{
    public class JsExecuteArgs
    {
        public string Js { get; set; }
        public Action<string> Callback { get; set; }
    }
}
