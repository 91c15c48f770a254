/*
 * Lets UnityEvents such as button clicks load a scene by its build index.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace TwentyTwentyFive
{
    public class SceneManagerWrapper : MonoBehaviour
    {
        public void LoadScene(int sceneBuildIndex)
        {
            SceneManager.LoadScene(sceneBuildIndex);
        }
    }
}
