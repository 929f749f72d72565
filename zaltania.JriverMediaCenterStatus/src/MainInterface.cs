/*
 * Declares an empty late-bound COM class with a fixed GUID and ProgID.
 */
using System.Runtime.InteropServices;

namespace MediaCenter
{
  [ComVisible(true)]
  [Guid("5B1B2F3E-6C41-4E0A-9D55-2F4C7A8E9B10")]
  [ProgId("zaltania.JriverMediaCenterStatus")]
  [ClassInterface(ClassInterfaceType.AutoDispatch)]
  public class MainInterface
  {
  }
}
