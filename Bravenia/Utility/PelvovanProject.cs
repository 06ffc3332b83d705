/*
 * Selects the product key that RegistryEditor.CreateRegistryPath appends under the company key.
 */
namespace Bravenia.Utility
{
   public enum PelvovanProject
   {
      Click_to_Disc_Editor_InstallPath = 4,
      PELVOVAN_Disc_AuthoringServer_Menu_Data = 3,
      PELVOVAN_Disc_AuthoringServer = 2,
      Click_to_Disc_Editor = 1,
      PELVOVAN_VP_Common = 0
   }
}
