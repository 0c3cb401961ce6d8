/*
 * Lists the supported languages, with English first at zero, and the text case options.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

[Serializable]
public enum Language {English, French, German, Spanish, Russian, 
						Indonesian, Vietnamese, Thai, Korean, Chinese}

[Serializable]
public enum StringCase {UPPER, LOWER, NORMAL}
