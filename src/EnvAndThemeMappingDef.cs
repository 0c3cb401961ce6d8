/*
 * Empty asset type with no fields, so it carries no data as written.
 */
using UnityEngine;

public class EnvAndThemeMappingDef : ScriptableObject {

}
