<%@ Page Language="C#" %>
<p>This site is not registered.</p>
