/*
 * A memberless attribute with no AttributeUsage, so it carries no data and can mark any target.
 */
using UnityEngine;
using System;

public class RopePersistAttribute : Attribute { }
