using System.Reflection.Emit;
using UnityEngine; 
using UnityEngine.SceneManagement;
public partial class gameSystem { 
}
