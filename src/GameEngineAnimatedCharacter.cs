using UnityEngine;

/// <summary>
/// Access to a player model: the renderer with the kit materials, the ragdoll parts and the hand
/// bones.
/// </summary>
public class GameEngineAnimatedCharacter : MonoBehaviour
{
    public SkinnedMeshRenderer meshRenderer;
    public Rigidbody[] ragdollBodyParts;
    public Transform transformLeftHand;
    public Transform transformRightHand;
}
