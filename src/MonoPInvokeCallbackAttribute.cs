/*
 * Marker attribute whose constructor takes a delegate type and stores nothing.
 */
using System;

public sealed class MonoPInvokeCallbackAttribute : Attribute {

   public MonoPInvokeCallbackAttribute(Type type) {}
}
