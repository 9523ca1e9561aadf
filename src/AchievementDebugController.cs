using UnityEngine;
using UnityEngine.UI;

public class AchievementDebugController : MonoBehaviour
{
	public Text nameAchievement;
	public Text descriptionAchievement;
}
