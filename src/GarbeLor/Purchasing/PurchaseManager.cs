using UnityEngine;
using UnityEngine.Purchasing;

namespace GarbeLor.Purchasing
{
    public class PurchaseManager : MonoBehaviour
    {
        // Powerup IDs: 0 slow motion, 1 shield, 2 health.
        public void BuyPowerup(int powerupID)
        {
            AppStore.Buy("powerup_" + powerupID, (paid) =>
            {
                if (!paid)
                {
                    Debug.Log("Purchase of powerup " + powerupID + " was not completed.");
                    return;
                }

                if (!SaveDataManager.Instance.saveData.powerupsPurchased.Contains(powerupID))
                    SaveDataManager.Instance.saveData.powerupsPurchased.Add(powerupID);
                SaveDataManager.Instance.Save();
            });
        }
    }
}
