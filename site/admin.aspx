<%@ Page Language="C#" Inherits="Admin" %><% HandleAction(); %>
