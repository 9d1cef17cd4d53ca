/*
 * Looks up a user by code: the last entry whose UserId matches, a new blank-named User carrying
 * the code when none does, or null for empty input.
 */
namespace ALVEVIA
{
  using System.Collections.Generic;
  using System.Xml.Serialization;
  using System.Runtime.InteropServices;

  [ComVisible(false)]
  public class UsersCollection : List<User>
  {
    public User GetUser(string userCode)
    {
      User user = null;
      if (userCode != null && userCode.Length > 0)
      {
        user = new User(userCode, "", "");
        foreach (User us in this)
        {
          if (us.UserId == userCode)
            user = us;

        }
      }
      return user;
    }
  }
}
