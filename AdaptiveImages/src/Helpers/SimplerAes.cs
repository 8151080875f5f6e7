/*
 * Declares an internal class whose only declared member is an empty constructor.
 */
using System.Security.Cryptography;

namespace AdaptiveImages.Helpers
{
   internal class SimplerAes
   {
      public SimplerAes()
      {

      }
   }
}
