/*
 * Enum of three members, UI, Icon and Model, numbered 0 to 2 by default.
 */
using UnityEngine;

enum ByPackageEnum
{
    ByPackage_UI,
    ByPackage_Icon,
    ByPackage_Model,
}
