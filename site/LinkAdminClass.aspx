<%@ Page Language="C#" Inherits="LinkAdminClass" %><% HandleAction(); %>
