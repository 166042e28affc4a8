using UnityEngine;

public class Jet : MonoBehaviour, IUnitComponent
{
    private UnitInfo unitInfo;
    private UnitData unitData;

    [SerializeField] private GameObject jetParticles;
    [SerializeField] private int jetIndex;
    private bool isIntake;
    private bool isInWater;
    private bool isOn;

    public void Setup(UnitInfo unitInfo, UnitData unitData)
    {
        this.unitInfo = unitInfo;
        this.unitData = unitData;

        // jetIndex must be 0 or 1; the pair finds each other through this shared array.
        unitData.jets[jetIndex] = this;

        jetParticles.SetActive(false);
    }

    private void OnTriggerStay2D(Collider2D collision)
    {
        // Start jet if in the water
        if (collision.gameObject.layer == LayerMask.NameToLayer("Water"))
        {
            isInWater = true;

            if (!isOn)
            {
                // The jet touching water becomes the intake and applies no force; the opposite one
                // is started below as the pushing jet.
                StartJet(isIntake: true);

                // If other jet is on start other jet as effusion
                unitData.jets[(jetIndex + 1) % 2].StartJet(isIntake: false);
            }
        }
    }

    private void Update()
    {
        // Apply jet force each frame if there's one
        if (!isIntake && isOn)
            unitData.ownerUnit.rb2d.AddForce(transform.up * unitInfo.jetPower * Time.deltaTime);
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        // Stop jet if left the water
        if (collision.gameObject.layer == LayerMask.NameToLayer("Water"))
        {
            isInWater = false;

            if (isOn)
            {
                // Have to stop opposite jet first if out of water so they dont fling you
                if (!unitData.jets[(jetIndex + 1) % 2].StopJet())
                    return;

                StopJet();
            }
        }
    }

    public void StartJet(bool isIntake)
    {
        isOn = true;
        jetParticles.SetActive(!isIntake);
        this.isIntake = isIntake;
        // Switches the rigidbody to water gravity and drag.
        unitData.IsInWater = true;
    }

    public bool StopJet()
    {
        // A jet still in water keeps running; false tells the caller to leave its own jet on as
        // well.
        if (isInWater)
            return false;

        isOn = false;
        jetParticles.SetActive(false);
        unitData.IsInWater = false;
        return true;
    }
}
