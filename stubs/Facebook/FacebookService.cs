// Stand-in for the Facebook SDK: a plain sign-in service over a small user list kept beside this
// assembly (facebook-users.xml). It signs in the user whose id the setting GAME_FACEBOOK_USER names
// (the first user of the list when the setting is unset; an unknown id fails), grants publish
// permission on request and writes each post as files under <data folder>/facebook/posts/.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;

namespace FacebookStandIn
{
	public class FacebookUser
	{
		public string id;
		public string name;
		public readonly List<string> friendIds = new List<string>();
	}

	public class FacebookService
	{
		public const string UserSetting = "GAME_FACEBOOK_USER";
		public const string UsersFileName = "facebook-users.xml";

		readonly string dataFolder;
		readonly string usersFile;
		List<FacebookUser> users;
		FacebookUser currentUser;
		bool publishPermission;

		public FacebookService(string dataFolder) : this(dataFolder, DefaultUsersFile) { }

		public FacebookService(string dataFolder, string usersFile)
		{
			this.dataFolder = dataFolder;
			this.usersFile = usersFile;
		}

		public static string DefaultUsersFile
		{
			get { return Path.Combine(Path.GetDirectoryName(typeof(FacebookService).Assembly.Location), UsersFileName); }
		}

		public string PostsFolder { get { return Path.Combine(dataFolder, "facebook", "posts"); } }

		public FacebookUser CurrentUser { get { return currentUser; } }
		public bool SignedIn { get { return currentUser != null; } }
		public bool HasPublishPermission { get { return currentUser != null && publishPermission; } }

		public IList<FacebookUser> Users
		{
			get
			{
				if (users == null) users = LoadUsers(usersFile);
				return users;
			}
		}

		/// <summary>Signs in the user the setting names; false with the reason when there is none.</summary>
		public bool SignIn(out string error)
		{
			currentUser = null;
			publishPermission = false;
			string wanted = Environment.GetEnvironmentVariable(UserSetting);
			if (Users.Count == 0)
			{
				error = "no users in " + usersFile;
				return false;
			}
			FacebookUser user = string.IsNullOrEmpty(wanted) ? Users[0] : FindUser(wanted);
			if (user == null)
			{
				error = "no user with id '" + wanted + "' (" + UserSetting + ") in " + usersFile;
				return false;
			}
			currentUser = user;
			error = null;
			return true;
		}

		public void SignOut()
		{
			currentUser = null;
			publishPermission = false;
		}

		public FacebookUser FindUser(string id)
		{
			foreach (FacebookUser u in Users)
				if (u.id == id) return u;
			return null;
		}

		/// <summary>The signed-in user's friends; an id missing from the list shows as its id.</summary>
		public List<FacebookUser> GetFriends()
		{
			List<FacebookUser> friends = new List<FacebookUser>();
			if (currentUser == null) return friends;
			foreach (string id in currentUser.friendIds)
			{
				FacebookUser friend = FindUser(id);
				if (friend == null)
				{
					friend = new FacebookUser();
					friend.id = id;
					friend.name = id;
				}
				friends.Add(friend);
			}
			return friends;
		}

		/// <summary>Grants publish permission to a signed-in user.</summary>
		public bool RequestPublishPermission()
		{
			publishPermission = currentUser != null;
			return publishPermission;
		}

		/// <summary>Writes a status message as &lt;n&gt;.txt and returns its path.</summary>
		public string PostMessage(string message)
		{
			CheckCanPublish();
			int n = NextPostNumber();
			string textPath = Path.Combine(PostsFolder, n + ".txt");
			File.WriteAllText(textPath, PostText("message", message, null));
			return textPath;
		}

		/// <summary>Writes a photo as &lt;n&gt;.jpg with its caption in &lt;n&gt;.txt and returns the picture's path.</summary>
		public string PostPhoto(byte[] jpeg, string caption)
		{
			CheckCanPublish();
			if (jpeg == null || jpeg.Length == 0) throw new ArgumentException("the photo is empty");
			int n = NextPostNumber();
			string photoPath = Path.Combine(PostsFolder, n + ".jpg");
			File.WriteAllBytes(photoPath, jpeg);
			File.WriteAllText(Path.Combine(PostsFolder, n + ".txt"), PostText("caption", caption, n + ".jpg"));
			return photoPath;
		}

		void CheckCanPublish()
		{
			if (currentUser == null) throw new InvalidOperationException("not signed in");
			if (!publishPermission) throw new InvalidOperationException("no publish permission");
		}

		int NextPostNumber()
		{
			Directory.CreateDirectory(PostsFolder);
			int highest = 0;
			foreach (string file in Directory.GetFiles(PostsFolder))
			{
				int n;
				if (int.TryParse(Path.GetFileNameWithoutExtension(file), NumberStyles.None, CultureInfo.InvariantCulture, out n) && n > highest)
					highest = n;
			}
			return highest + 1;
		}

		string PostText(string kind, string text, string photo)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("from: ").Append(currentUser.id).Append(' ').Append(currentUser.name).Append('\n');
			sb.Append("time: ").Append(DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture)).Append('\n');
			if (photo != null) sb.Append("photo: ").Append(photo).Append('\n');
			sb.Append(kind).Append(": ").Append(text ?? "").Append('\n');
			return sb.ToString();
		}

		static List<FacebookUser> LoadUsers(string path)
		{
			List<FacebookUser> list = new List<FacebookUser>();
			if (!File.Exists(path)) return list;
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.Load(path);
			foreach (XmlNode node in doc.DocumentElement.ChildNodes)
			{
				XmlElement e = node as XmlElement;
				if (e == null || e.Name != "user" || !e.HasAttribute("id")) continue;
				FacebookUser user = new FacebookUser();
				user.id = e.GetAttribute("id");
				user.name = e.HasAttribute("name") ? e.GetAttribute("name") : user.id;
				foreach (XmlNode f in e.ChildNodes)
				{
					XmlElement fe = f as XmlElement;
					if (fe != null && fe.Name == "friend" && fe.HasAttribute("id")) user.friendIds.Add(fe.GetAttribute("id"));
				}
				list.Add(user);
			}
			return list;
		}
	}
}
