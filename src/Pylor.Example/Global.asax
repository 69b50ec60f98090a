<%@ Application Inherits="Pylor.Example.MvcApplication" Language="C#" %>
