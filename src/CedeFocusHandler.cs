/*
 * Declares a handler signature that takes one FieldCtrl argument and returns nothing.
 */
namespace Tormera.Communications
{
    internal delegate void CedeFocusHandler(FieldCtrl bc);
}
