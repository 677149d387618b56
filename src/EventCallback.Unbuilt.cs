/*
 * Declares a generic one-argument callback for EventArgs-derived types, with no sender.
 */
using System;

internal delegate void EventCallback<T>(T e) where T : EventArgs;
