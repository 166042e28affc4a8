/*
 * Handles a unit's side part: a ground hit calls the owning Unit's Bounce on entry, and staying on
 * ice writes IsOnIce on the shared UnitData.
 */
using UnityEngine;

public class Side : MonoBehaviour, IUnitComponent
{
    private UnitInfo unitInfo;
    private UnitData unitData;

    public void Setup(UnitInfo unitInfo, UnitData unitData)
    {
        this.unitInfo = unitInfo;
        this.unitData = unitData;
    }


    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.layer == LayerMask.NameToLayer("Ground"))
        {
            unitData.ownerUnit.Bounce(collision);
        }
    }

    private void OnCollisionStay2D(Collision2D collision)
    {
        if (collision.gameObject.layer == LayerMask.NameToLayer("Ice"))
        {
            // The IsOnIce getter recomputes from timeAtLastIce, so readers don't see this stored
            // value.
            unitData.IsOnIce = true;
        }
    }
}
