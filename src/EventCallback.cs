/*
 * Delegate for handlers that receive only an EventArgs-derived argument.
 */
using System;

internal delegate void EventCallback<T>(T e) where T : EventArgs;
