/*
 * Field-only marker property attribute with no data, so only its presence on a field matters.
 */
using UnityEngine;
using System;

[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
public class CustomEventAttribute : PropertyAttribute
{
}
