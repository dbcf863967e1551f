<%@ Page Language="C#" Inherits="AutoLink" %><% HandleAction(); %>
