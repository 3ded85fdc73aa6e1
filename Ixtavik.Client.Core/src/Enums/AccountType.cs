/*
 * Two account kinds, Main and Sub, with the implicit values 0 and 1.
 */
namespace Ixtavik.Client.Core.Enums;

public enum AccountType
{
    Main,
    Sub
}
