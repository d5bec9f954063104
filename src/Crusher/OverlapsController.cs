/*
 * Switches between three upgrade panels with three tab buttons. Start registers the buttons and
 * fills two lists in the same order, wheels, line, production, so one index selects both a panel
 * and a button, and activeSprites and inactiveSprites must follow that order with at least three
 * entries each.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Crusher
{
    public class OverlapsController : MonoBehaviour
    {
        public Button wheelsOverlapButton;
        public Button lineOverlapButton;
        public Button productionOverlapButton;

        public GameObject scrollViewContent;

        public GameObject wheelsUpgradesOverlap;
        public GameObject lineUpgradesOverlap;
        public GameObject productionUpgradesOverlap;

        public List<Sprite> activeSprites;
        public List<Sprite> inactiveSprites;

        private List<GameObject> upgradesOverlapsList;
        private List<Button> overlapsButtons;

        void Start()
        {
            wheelsOverlapButton.onClick.AddListener(ChangeToWheelsOverlap);
            lineOverlapButton.onClick.AddListener(ChangeToLineOverlap);
            productionOverlapButton.onClick.AddListener(ChangeToProductionOverlap);

            upgradesOverlapsList = new List<GameObject>();
            upgradesOverlapsList.Add(wheelsUpgradesOverlap);
            upgradesOverlapsList.Add(lineUpgradesOverlap);
            upgradesOverlapsList.Add(productionUpgradesOverlap);

            overlapsButtons = new List<Button>();
            overlapsButtons.Add(wheelsOverlapButton);
            overlapsButtons.Add(lineOverlapButton);
            overlapsButtons.Add(productionOverlapButton);

            // Only the button sprites are set here; which panel shows stays as arranged in the
            // scene until a tab is pressed.
            ChangeButtonSprite(0);
        }

        void ChangeToWheelsOverlap()
        {
            SetUpUpgrades(0);
            ChangeButtonSprite(0);
        }

        void ChangeToLineOverlap()
        {
            SetUpUpgrades(1);
            ChangeButtonSprite(1);
        }

        void ChangeToProductionOverlap()
        {
            SetUpUpgrades(2);
            ChangeButtonSprite(2);
        }

        /// <summary>
        /// Hides every panel first, then shows the chosen one, so exactly one of the three is
        /// visible afterwards.
        /// </summary>
        void SetUpUpgrades(int upgradeCase)
        {
            foreach (GameObject upgrade in upgradesOverlapsList)
            {
                upgrade.SetActive(false);
            }
            upgradesOverlapsList[upgradeCase].SetActive(true);
        }

        /// <summary>
        /// Each button gets its own active or inactive sprite by position; for example index 1
        /// gives the line button activeSprites[1] and the others their inactive sprites.
        /// </summary>
        void ChangeButtonSprite(int overlapNumber)
        {
            for (int i = 0; i < overlapsButtons.Count; i++)
            {
                Button currentButton = overlapsButtons[i];
                if(i == overlapNumber)
                {
                    currentButton.image.sprite = activeSprites[i];
                }
                else
                {
                    currentButton.image.sprite = inactiveSprites[i];
                }
            }
        }
    }
}
