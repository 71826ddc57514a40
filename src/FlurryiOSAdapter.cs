/*
 * Adds no overrides, so every adapter operation throws MissingMemberException.
 */
using UnityEngine;

public class FlurryiOSAdapter : BaseFlurryAdapter<FlurryiOSAdapter>
{
}
