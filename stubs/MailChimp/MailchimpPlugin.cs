// Stand-in for the MailChimp newsletter plugin (a service, not rebuilt). IsEmail checks the address's
// form; SubscribeEmail answers on the next frame through its callback, as the web request would:
// error false when the address joins the list, true when it is already on it. The list is kept here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

namespace MailChimp
{
    public class MailchimpPlugin : MonoBehaviour
    {
        /// <summary>Stand-in only: the addresses on the mailing list.</summary>
        public static readonly List<string> subscribed = new List<string>();

        public bool IsEmail(string email) => email != null && Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$");

        public void SubscribeEmail(string email, Action<bool> error) => StartCoroutine(Answer(email, error));

        IEnumerator Answer(string email, Action<bool> error)
        {
            yield return null;
            bool onListAlready = subscribed.Contains(email);
            if (!onListAlready) subscribed.Add(email);
            error(onListAlready);
        }
    }
}
