using UnityEngine;

/// <summary>
/// The LandController of the space land. CatController tints a wrong cat differently when its land
/// carries this component.
/// </summary>
public class SpaceController : LandController {
}
