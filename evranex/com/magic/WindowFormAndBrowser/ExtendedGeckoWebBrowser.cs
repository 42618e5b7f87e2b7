/*
 * Adds script injection to the Gecko browser: code is wrapped in a script element and appended to
 * the page head, where it runs. ExecuteScript runs code once and then removes the element.
 * AddExternalInterface and OverrideAlert leave their elements in place, so a page's alert calls
 * become 'alert' message events that the host listens for.
 */
using System;
using System.Linq;
using System.Text;
using Gecko;
using evranex.com.magic.config;
using evranex.com.utils;

namespace evranex.com.magic.WindowFormAndBrowser
{
  public class ExtendedGeckoWebBrowser : GeckoWebBrowser
  {
    /// <summary>
    /// Failures such as a page with no head element are logged, and the detached element is still
    /// returned.
    /// </summary>
    protected GeckoNode AddScript(string strScript)
    {
      var element = Document.CreateElement("script");
      try
      {
        element.TextContent = strScript;
        Document.GetElementsByTagName("head").First().AppendChild(element);
      }
      catch (Exception ex)
      {
        HandleException.ExceptionLogging(Config.LogFile,
          "ExtendedGeckoWebBrowser :: AddScript() " + ex.Message, ex.StackTrace, Config.WriteLog);
      }
      return element;
    }
    
    protected void RemoveScript(GeckoNode objScript)
    {
      try
      {
        // Removing a node that is not in the head throws; the error is logged rather than raised.
        Document.GetElementsByTagName("head").First().RemoveChild(objScript);
      }
      catch (Exception ex)
      {
        HandleException.ExceptionLogging(Config.LogFile,
          "ExtendedGeckoWebBrowser :: RemoveScript() " + ex.Message, ex.StackTrace, Config.WriteLog);
      }
    }
    
    /// <summary>
    /// The script runs when it is appended, so removing it right afterwards only tidies the DOM;
    /// anything it defined stays.
    /// </summary>
    public void ExecuteScript(string strScript)
    {
      try
      {
        var script = AddScript(strScript);
        RemoveScript(script);
      }
      catch (Exception ex)
      {
        HandleException.ExceptionLogging(Config.LogFile,
          "ExtendedGeckoWebBrowser :: ExecuteScript() " + ex.Message, ex.StackTrace, Config.WriteLog);
      }
    }
    
    /// <summary>
    /// Defines ExternalInterface.dispatchMessageEvent, which builds a MessageEvent with
    /// initMessageEvent when that exists and with the constructor otherwise, then dispatches it on
    /// document.
    /// </summary>
    public void AddExternalInterface()
    {
      var stringBuilder = new StringBuilder();
      
      stringBuilder.Append("var ExternalInterface={};");
      
      stringBuilder.Append("ExternalInterface.dispatchMessageEvent=function(strType, strData) {");
      
      stringBuilder.Append("var event=document.createEvent('MessageEvent');");
      stringBuilder.Append("if (event.initMessageEvent) {");
      stringBuilder.Append("var origin = window.location.protocol + '//' + window.location.host;");
      stringBuilder.Append("event.initMessageEvent(strType, true, true, strData, origin, 1234, window, null);");
      stringBuilder.Append("} else {");
      stringBuilder.Append("event = new MessageEvent(strType, {");
      stringBuilder.Append("'view': window,");
      stringBuilder.Append("'bubbles': false,");
      stringBuilder.Append("'cancelable': false,");
      stringBuilder.Append("'data': strData");
      stringBuilder.Append("});}");
      stringBuilder.Append("document.dispatchEvent(event);}");
      AddScript(stringBuilder.ToString());
    }
    
    /// <summary>
    /// AddExternalInterface must run first because the replacement calls ExternalInterface;
    /// msg.toString() throws for null or undefined.
    /// </summary>
    public void OverrideAlert()
    {
      AddScript("function alert(msg){ExternalInterface.dispatchMessageEvent(\"alert\",msg.toString());}");
    }
  }
}
