using UnityEngine;

/// <summary>
/// Arranges one menu level. Child 0 holds the rotating node anchors and child 1 the buttons. Each
/// button follows the node with the same index.
/// </summary>
public class InterfaceLevelController : MonoBehaviour
{
    // Database
    public GameObject menuNodes;
    public GameObject menuButtons;
    int lastCount = 0;
    GameObject currentGoButton;

    // Inititalisation
    void Start()
    {
        this.menuNodes = this.transform.GetChild(0).gameObject;
        this.menuButtons = this.transform.GetChild(1).gameObject;

        // This loop needs at least as many nodes as buttons, or GetChild throws.
        for (int i = 0; i < this.menuButtons.transform.childCount; i++)
        {
            GameObject go = this.menuNodes.transform.GetChild(i).gameObject;
            GameObject goButton = this.menuButtons.transform.GetChild(i).gameObject;

            // Reset child positions to zero
            this.menuNodes.transform.localPosition = new Vector3(0f, 0f, 0f);
            this.menuButtons.transform.localPosition = new Vector3(0f, 0f, 0f);

            // Anna noodin transform täppänappiin
            goButton.gameObject.GetComponent<Button>().targetTransform = go.transform.GetChild(0).transform;
        }

        this.SlowUpdate();
        // The layout is recomputed every 0.1 s rather than every frame. The first call runs at
        // once so the initial layout appears immediately.
        InvokeRepeating("SlowUpdate", 0.1f, 0.1f);
    }

    // SlowUpdate
    void SlowUpdate()
    {
        int count = 0;
        GameObject goButton = null;

        foreach (Transform child in this.menuButtons.transform)
        {
            // Jos gameObjekti on aktiivinen ja se ei ole piilotettu
            if (child.gameObject.activeInHierarchy && !child.gameObject.GetComponent<Animator>().GetBool("Hide"))
            {
                goButton = child.gameObject;
                count++;

                // Jos tasolla on enemmän kuin yksi nappi, niin aseta listaus
                if (goButton.transform.parent.transform.childCount > 0)
                {
                    // The sibling count and outer-ring flag are set only for levels whose parent
                    // is named "OrbInterface-Buttons". A single visible button sits in the centre.
                    if (string.Compare(this.gameObject.transform.parent.name, "OrbInterface-Buttons") == 0)
                    {
                        int siblingNumber = 0;

                        foreach (Transform sibling in goButton.transform.parent.transform)
                        {
                            // Jos gameObjekti on aktiivinen ja se ei ole piilotettu
                            if (sibling.gameObject.activeInHierarchy && !sibling.gameObject.GetComponent<Animator>().GetBool("Hide"))
                            {
                                siblingNumber++;
                            }
                        }

                        child.gameObject.GetComponent<Animator>().SetInteger("Siblings", siblingNumber);

                        if (siblingNumber == 1)
                        {
                            child.gameObject.GetComponent<Animator>().SetBool("Outher", false);
                        }

                        else
                        {
                            child.gameObject.GetComponent<Animator>().SetBool("Outher", true);
                        }
                    }
                }
            }
        }

        // The nodes are re-spread only when the visible count changes. A count of zero keeps
        // lastCount at zero, so the check repeats every tick.
        if (this.lastCount == 0 || count != this.lastCount)
        {
            // Jos tasolla on vain yksi lapsi
            if (count == 1)
            {
                // With one visible button, goButton is that button.
                goButton.gameObject.GetComponent<Animator>().SetInteger("Children", count);
            }

            else
            {
                int childNumber = 0;

                for (int i = 0; i < this.menuButtons.transform.childCount; i++)
                {
                    GameObject go = this.menuNodes.transform.GetChild(i).gameObject;
                    GameObject goB = this.menuButtons.transform.GetChild(i).gameObject;
                    goButton = goB;

                    // Jos gameObjekti on aktiivinen ja se ei ole piilotettu
                    if (goB.activeInHierarchy && !goB.GetComponent<Animator>().GetBool("Hide"))
                    {
                        // Make go to rotate around levelParent as anchor.
                        go.transform.localRotation = Quaternion.identity;
                        // The visible buttons are spread evenly. For example, a count of 3 gives
                        // 0, -120 and -240 degrees, and a count of 7 steps of about -51.4 degrees.
                        go.transform.localEulerAngles = new Vector3(0, 0, -360f / count * childNumber);

                        childNumber++;
                    }
                }
            }

            this.lastCount = count;
        }
    }
}
