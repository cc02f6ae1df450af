using System.Reflection.Emit;
using miniJSON;
using UnityEngine; 
using UnityEngine.SceneManagement;
public partial class gameSystem { 
}
