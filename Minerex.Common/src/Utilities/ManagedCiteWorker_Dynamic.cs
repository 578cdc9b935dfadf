/*
 * Derives from ManagedCiteWorker without adding or overriding any member.
 */
namespace Minerex.Common.Utilities
{
  public class ManagedCiteWorker_Dynamic : ManagedCiteWorker
  {

  }
}
