/*
 * A marker attribute, valid only on parameters, that carries no data or behavior.
 */
using System;
namespace SmartRock.Annotations {
    [AttributeUsage(AttributeTargets.Parameter)]
   public sealed class RazorWriteMethodParameterAttribute : Attribute
   {
      public RazorWriteMethodParameterAttribute()
      {
      }
   }
}
