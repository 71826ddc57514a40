/*
 * Reuses UIStructureHUD unchanged under a separate type for the armory.
 */
using UnityEngine;

public class UIArmoryHUD : UIStructureHUD {

}
