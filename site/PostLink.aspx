<%@ Page Language="C#" Inherits="PostLink" %><% HandleAction(); %>
