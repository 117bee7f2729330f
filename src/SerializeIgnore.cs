/*
 * Marker attribute with no members or data of its own.
 */
using System;

public class SerializeIgnore : Attribute
{
}
