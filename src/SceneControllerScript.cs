using UnityEngine;

public enum SceneState { MainMenu, Game }

// On the object tagged "GameController".
public class SceneControllerScript : MonoBehaviour
{
    public SceneState currentSceneState;
}
