/*
 * Contract for an input field with settable text and a click event.
 */
using System;

namespace Gardaria.WordHub.Interfaces
{
    public interface IInputField
    {
        string Text { get; set; }
        event EventHandler Click;
    }
}
