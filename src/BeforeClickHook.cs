using UnityEngine;

/// <summary>
/// Asked before a click handler runs; returning false drops the click.
/// </summary>
public delegate bool BeforeClickHook(GameObject go);
